/*
 * Activates its object only during the chosen month, or always when set to All.
 */
using UnityEngine;

public class TimedEasterEggObject : MonoBehaviour
{
    public enum Months
    {
        All,
        Jan,
        Feb,
        March,
        April,
        May,
        June,
        July,
        Aug,
        Sept,
        Oct,
        Nov,
        Dec
    }

    public Months activeInMonth;

    void Awake()
    {
        // All is 0, so Jan to Dec equal 1 to 12, matching DateTime.Month.
        bool active = (activeInMonth == Months.All || System.DateTime.Now.Month == (int)activeInMonth);
        gameObject.SetActive(active);
    }
}
