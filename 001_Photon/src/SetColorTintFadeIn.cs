/*
 * Makes the sprite white only if it starts within five seconds of launch.
 */
using UnityEngine;

public class SetColorTintFadeIn : MonoBehaviour
{
    void Start()
    {
        if (Time.time < 5)
        {
            GetComponent<UISprite>().color = Color.white;
        }
    }
}
