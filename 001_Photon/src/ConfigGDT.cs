/// <summary>
/// Platform configuration handed to SystemConnector.Init. The desktop modules need no settings.
/// </summary>
public class ConfigGDT {
}
