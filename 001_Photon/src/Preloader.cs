/*
 * Shows the splash video at startup, then loads the next scene in build order. If the video
 * reports an error or ends within 3 s, it is stopped and a fallback image fills the rest of those
 * 3 s. The wait for the video ends after 10 s, and Awake first sets up resolution, quality and the
 * Steam file check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class Preloader : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public Image fallbackMINEVELTexture;
    public Canvas splashScreenCanvas;

    const float timeout = 10;
    const float minFallbackImageTime = 3;
    /// <summary>
    /// Set by the VideoPlayer error event, which ends the wait loop in Start.
    /// </summary>
    bool gotVideoError = false;

    void Awake()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        OptionsController.InitResolution();
        OptionsController.InitQuality();
        
        if (GameUtils.IsSteam())
        {
            PreHash.Check();
        }
        fallbackMINEVELTexture.gameObject.SetActive(false);
        videoPlayer.errorReceived += VideoPlayerOnerrorReceived;
    }

    void VideoPlayerOnerrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("MINEVEL video error: " + message);
        gotVideoError = true;
    }

    IEnumerator Start()
    {
        videoPlayer.Play();
        float startTime = Time.time;
        
        // Waits while there is no error and the video is still preparing or playing, up to the 10
        // s timeout.
        while (!gotVideoError && (!videoPlayer.isPrepared || videoPlayer.isPlaying) && Time.time < startTime + timeout)
        {
            yield return 0;
        }

        if (gotVideoError || Time.time < startTime + minFallbackImageTime)
        {
            Debug.LogWarning("Detected issues playing video, use image instead.");
            videoPlayer.Stop();
            fallbackMINEVELTexture.gameObject.SetActive(true);

            // Waits out the rest of the 3 s; if that time has already passed, the wait ends right
            // away.
            yield return new WaitForSeconds(startTime + minFallbackImageTime - Time.time);
        }

        if (Time.time >= startTime + timeout)
        {
            Debug.LogWarning("Timeout exceeded for video ");
        }

        // Loads the scene after this one in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

}
