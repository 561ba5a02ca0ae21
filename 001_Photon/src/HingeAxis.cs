/// <summary>
/// Names one of three axes, with X_Axis as 0 and the default value.
/// </summary>
public enum HingeAxis {
    X_Axis,
    Y_Axis,
    Z_Axis
}
