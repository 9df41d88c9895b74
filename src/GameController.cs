/*
 * Runs the game's overall state: title screen, upgrade and game-over menus, time scale, depth
 * display, sound effects and an online leaderboard. Start restores the saved player name, best
 * depth and past death depths from PlayerPrefs, turns those depths into sorted wreck positions and
 * starts loading the leaderboard. Update converts the player's height into depth and darkens the
 * global light as depth grows. ShowGameOver records the death and uploads the score on a new best.
 * GetRemoteJSON and FromJSON wrap web requests and JSON parsing as coroutines that report through
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.SceneManagement;



/// <summary>
/// JSON shapes for the leaderboard response, filled by JsonUtility, so field names must match the
/// response keys.
/// </summary>
[System.Serializable]
public class LeaderboardsResponse
{
    public LeaderboardsRowResponse[] leaderboard;
}

[System.Serializable]
public class LeaderboardsRowResponse
{
    public string user_id;
    public string name;
    public string created_at;
    public float score;
}

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can use it from their Start methods.
    /// </summary>
    public static GameController Instance { get; set; }
    public float darknessDepth = 1000f;
    public float sfxGracePeriod = 0.1f;

    public Text depthText;
    public Text maxDepthText;
    public Text attemptsText;
    public GameObject upgradeMenu;
    public GameObject gameOverMenu;
    public Text gameOverDepth;
    public Text leaderboards;
    public InputField playerNameInput;
    public GameObject titleSceen;

    public string apiUrl = "http://203.0.113.10/leaderboards/";
    protected float currentDepth;
    public bool acceptPlayerInput;
    public Light2D globalLight;
    public bool gameIsRunning;
    protected float sfxGracePeriodRemaining;

    public AudioClip whooshSfx;
    /// <summary>
    /// Distinct death depths rounded up to the next 100 m and sorted ascending; nextWreckIndex
    /// marks the first one not yet placed.
    /// </summary>
    protected List<float> wreckDepths;
    protected int nextWreckIndex;

    void Awake() => Instance = this;

    void Start()
    {
        Time.timeScale = 1f;
        sfxGracePeriodRemaining = sfxGracePeriod;

        upgradeMenu.SetActive(false);
        gameOverMenu.SetActive(false);
        titleSceen.SetActive(true);

        wreckDepths = new List<float>();

        string playerName = PlayerPrefs.GetString("PlayerName", "");
        if (playerName.Length == 0)
        {
            // A random five-digit suffix is used when no name has been saved.
            playerName = "Anonymous" + Random.Range(10000, 99999).ToString();
        }
        playerNameInput.text = playerName;

        leaderboards.text = "Loading...";

        maxDepthText.text = "Personal best: " + Mathf.Round(PlayerPrefs.GetFloat("MaxDepth")).ToString() + " m";

        int deaths = PlayerPrefs.GetInt("Deaths");
        for (int i = 1; i <= deaths; i++)
        {
            float deathDepth = PlayerPrefs.GetFloat("Death_" + i.ToString());
            // For example, a death at 1234 m becomes a wreck at 1300 m, while a death at exactly
            // 1200 m stays at 1200.
            deathDepth = Mathf.Ceil(deathDepth / 100f) * 100f;

            if (!wreckDepths.Contains(deathDepth)) {
                wreckDepths.Add(deathDepth);
            }
        }

        wreckDepths.Sort();

        attemptsText.text = "Bathyspheres lost:\n" + deaths.ToString(); 

        StartCoroutine(LoadLeaderBoards());
    }

    IEnumerator LoadLeaderBoards()
    {
        yield return FromJSON<LeaderboardsResponse>(apiUrl + "get.php?app_id=YOUR_APP_ID", (response) =>
        {
            leaderboards.text = "";
            int position = 1;

            foreach (LeaderboardsRowResponse row in response.leaderboard)
            {
                leaderboards.text += "#" + position.ToString() + " " + row.name + " " + row.score.ToString() + " m\n";
                position++;
            }
        }, (error) => {
            leaderboards.text = "Error :-(";
        });
    }

    /// <summary>
    /// Returns true once per wreck depth the player has passed. It scans from nextWreckIndex and
    /// moves the index past the first match. Because the list is sorted, several depths passed at
    /// once are reported on successive calls.
    /// </summary>
    public bool HasWreckCurrentDepth()
    {
        for (int i = nextWreckIndex; i < wreckDepths.Count; i++) {
            if (wreckDepths[i] <= currentDepth) {
                nextWreckIndex = i + 1;
                return true;
            }
        }

        return false;
    }

    public float GetDepth()
    {
        // Each world unit below zero counts as 5 m, so y = -200 gives 1000 m.
        return -1 * PlayerController.Instance.transform.position.y * 5f;
    }

    void Update()
    {
        if (sfxGracePeriodRemaining > 0)
        {
            sfxGracePeriodRemaining -= Time.unscaledDeltaTime;
        }

        if (PlayerController.Instance.IsAlive())
        {
            currentDepth = Mathf.Round(GetDepth());
            // Light starts at 0.5 at the surface and reaches 0 at half of darknessDepth, which is
            // 500 m with the default 1000.
            globalLight.intensity = Mathf.Clamp01(0.5f - (currentDepth / darknessDepth));
            depthText.text = "Depth: " + currentDepth.ToString() + " m";
        }
    }

    public void ShowGameOver()
    {
        gameOverMenu.SetActive(true);
        gameOverDepth.text = "You have reached depth of " + currentDepth.ToString() + " meters";
        // Slows the game to a tenth rather than pausing it, so scaled-time motion continues slowly
        // behind the menu.
        Time.timeScale = 0.1f;

        int deaths = PlayerPrefs.GetInt("Deaths", 0);
        deaths++;
        PlayerPrefs.SetInt("Deaths", deaths);
        // Deaths are stored under keys numbered from 1, which Start reads back to place wrecks.
        PlayerPrefs.SetFloat("Death_" + deaths.ToString(), currentDepth);

        float maxDepth = PlayerPrefs.GetFloat("MaxDepth", 0.0f);
        if (currentDepth > maxDepth)
        {
            PlayerPrefs.SetFloat("MaxDepth", currentDepth);

            // Only a new personal best is uploaded.
            UploadScore(currentDepth);
        }

        PlayerPrefs.Save();
    }

    public void HideTitleScreen()
    {
        acceptPlayerInput = true;
        titleSceen.SetActive(false);
        gameIsRunning = true;
    }

    public void ShowUpgradeMenu()
    {
        Time.timeScale = 0.1f;
        acceptPlayerInput = false;
        upgradeMenu.SetActive(true);
    }

    public void HideUpgradeMenu()
    {
        Time.timeScale = 1f;
        acceptPlayerInput = true;
        upgradeMenu.SetActive(false);
    }

    public void RestartLevel()
    {
        gameOverMenu.SetActive(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void PlayOneShot(AudioClip clip, bool respectGracePeriod = true)
    {
        // When the grace period is respected, a clip plays only if sfxGracePeriod has passed since
        // the last such clip, and playing it restarts the wait. Clips that ignore the grace period
        // neither wait nor reset it.
        if (!respectGracePeriod || sfxGracePeriodRemaining <= 0)
        {
            GetComponent<AudioSource>().PlayOneShot(clip);
            if (respectGracePeriod)
            {
                sfxGracePeriodRemaining = sfxGracePeriod;
            }
        }
    }

    public void PlaySfxWhoosh()
    {
        PlayOneShot(whooshSfx, true);
    }

    public void Quit()
    {
        Application.Quit();
    }

    IEnumerator GetRemoteJSON (string url, System.Action<string> callback = null, System.Action<string> fail = null, Dictionary<string, string> postData = null) {
        using (UnityWebRequest www = postData == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, postData)) {
            yield return www.SendWebRequest();

            // Responses with code 401 or 403 are not routed to fail. They fall through, and their
            // body is passed to callback as on success.
            if (www.isHttpError || www.isNetworkError) {
                if (www.responseCode != 401 && www.responseCode != 403) {
                    Debug.Log(www.error + " @ " + url);
                    Debug.Log(www.downloadHandler.text);
                    fail?.Invoke(www.error);
                    yield break;
                }
            }

            Debug.Log(www.downloadHandler.text);
            callback?.Invoke(www.downloadHandler.text);
        }
    }

    public IEnumerator FromJSON<T> (string url, System.Action<T> callback = null, System.Action<string> fail = null) {
        // Parse failures are reported through the same fail callback as request errors, as
        // "Invalid JSON" or "Unknown error".
        yield return GetRemoteJSON(url, (json) => {
            try {
                T obj = JsonUtility.FromJson<T>(json);
                callback?.Invoke(obj);
            } catch (System.ArgumentException) {
                fail?.Invoke("Invalid JSON");
            } catch (System.Exception) {
                fail?.Invoke("Unknown error");
            }
        }, (error) => {
            fail?.Invoke(error);
        });
    }

    public void UploadScore(float score)
    {
        string playerName = PlayerPrefs.GetString("PlayerName", "Anonymous");
        // The name is URL-escaped. No callbacks are passed, so the reply is only logged.
        StartCoroutine(GetRemoteJSON(apiUrl + "put.php?app_id=YOUR_APP_ID&name=" + UnityWebRequest.EscapeURL(playerName) + "&score=" + score.ToString()));
    }

    public void OnNameChange(string value)
    {
        PlayerPrefs.SetString("PlayerName", value);
        PlayerPrefs.Save();
    }
}
