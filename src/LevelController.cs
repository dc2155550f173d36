/*
 * Runs one level as a scene-wide singleton. Destructible objects register their counts and item
 * types at their Start; after a 0.1 s delay this builds hidden replacement pools, fixes the target
 * count and fades the intro images. It counts down a shared play timer drawn as a bar, pauses play
 * when time runs out until Continue is called, and ends the level when the remaining obstacle
 * count reaches zero. Every exit loads SplashScene after resetting the static timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; other scripts reach the controller through it.
    /// </summary>
    public static LevelController Instance;
    /// <summary>
    /// Remaining obstacles: raised by registrations, lowered per destroyed object and capped per
    /// Level in AddObstacles.
    /// </summary>
    private int levelObstacles;
    private int objectsToDestroy;
    private int objectsDestroyed;

    public int Level;
    public GameObject Dino;
    private float score;
    public Text scoreText;
    public Text counterText;

    public Image destroyImg;
    public Image completeImg;
    public Image FadeImage;

    public GameObject coche1;
    private float coche1qty;

    public GameObject coche2;
    private float coche2qty;

    public GameObject coche3;
    private float coche3qty;

    public GameObject coche4;
    private float coche4qty;

    public GameObject taxi;
    private float taxiqty;

    /// <summary>
    /// Each value selects its own prefab, count and pool list in AddItemType, SpawnItems and
    /// GetItem.
    /// </summary>
    public enum items
    {
        coche1,
        coche2,
        coche3,
        coche4,
        taxi
    };

    private List<GameObject> coche1RotList;
    private List<GameObject> coche2RotList;
    private List<GameObject> coche3RotList;
    private List<GameObject> coche4RotList;
    private List<GameObject> taxiRotList;
    /// <summary>
    /// Static, so the remaining time survives scene loads; each exit path resets it to playTime.
    /// </summary>
    public static float currentPlayTime = 100;
    public bool playing;
    public Image playTimeBar;
    private float playTime = 100;
    /// <summary>
    /// Bar width in UI units at full time.
    /// </summary>
    private float timebarWidth = 465;
    public GameObject continuePanel;

    private void Awake()
    {
        Instance = this;
        // Set in Awake so other scripts see play enabled from their first Update.
        playing = true;
    }

    private IEnumerator Start()
    {
        // The delay lets every DestructibleObject.Start register its count and type before pools
        // and the target are built.
        yield return new WaitForSeconds(.1f);
        SpawnItems();
        // Already capped by AddObstacles, so level 0 shows 0/50 even with more objects placed.
        objectsToDestroy = levelObstacles;
        counterText.text = objectsDestroyed + "/" + objectsToDestroy;
        FadeImage.DOFade(0, 1);
        destroyImg.DOFade(0, 3);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Finish();
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            // The O key subtracts 84 from the remaining count, going through the usual cap and
            // completion check.
            AddObstacles(-84);
        }

        if (!playing)
            return;
        currentPlayTime -= Time.deltaTime;
        // Width scales with remaining time: 50 of 100 seconds left gives 465 × 50 / 100 = 232.5.
        playTimeBar.rectTransform.sizeDelta = new Vector2(timebarWidth * currentPlayTime / playTime, playTimeBar.preferredHeight); 
        // On timeout, sounds stop, continuePanel appears and play pauses, which makes the movement
        // scripts zero their inputs.
        if (currentPlayTime <= 0)
        {
            SoundsManager.Instance.StopMotor();
            SoundsManager.Instance.StopMarcha();
            continuePanel.SetActive(true);
            playing = false;
        }
    }

    public void ShowVideo()
    {
        AdsManager.Instance.ShowRewardBasedVideo(AdsManager.rewardType.skip, false);
    }

    public void Continue()
    {
        continuePanel.SetActive(false);
        // Refills the timer and resumes play, replaying the startup sounds as CarMovement.Start
        // does.
        currentPlayTime = playTime;
        playing = true;
            SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
        DOVirtual.DelayedCall(2.1f, () =>
        {
            SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor);
        });
    }

    public void Finish()
    {
        // Sets GameStatus.fromBack, as level completion also does, before stopping sounds,
        // resetting the shared timer and loading SplashScene.
        GameStatus.fromBack = true;
        SoundsManager.Instance.StopMotor();
        SoundsManager.Instance.StopMarcha();
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void AddScore(float addScore)
    {
        score += addScore;
        scoreText.text = score.ToString();
    }

    public void NextLevel()
    {
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void Return()
    {
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void AddItemType(items type)
    {
        switch (type)
        {
            case items.coche1:
                coche1qty++;
                break;
            case items.coche2:
                coche2qty++;
                break;
            case items.coche3:
                coche3qty++;
                break;
            case items.coche4:
                coche4qty++;
                break;
            case items.taxi:

                taxiqty++;
                break;
        }
    }

    public void AddObstacles(int obs)
    {
        levelObstacles += obs;
        // Only exactly -1 counts as a destroyed object; other negative values, such as -84, lower
        // the remaining count without moving the counter.
        if (obs == -1)
        {
            objectsDestroyed++;
            counterText.text = objectsDestroyed + "/" + objectsToDestroy;
        }

        
        // Caps remaining obstacles at 50, 60 or 70 for levels 0 to 2; other levels have no cap.
        // Example: level 1 with 75 registered objects ends at 60, so 60 destructions complete it.
        switch (Level)
        {
            case 0:
                levelObstacles = Mathf.Min(levelObstacles, 50);
                break;
            case 1:
                levelObstacles = Mathf.Min(levelObstacles, 60);
                break;
            case 2:
                levelObstacles = Mathf.Min(levelObstacles, 70);
                break;
        }

        // At zero or below: stop sounds, fade to opaque, show completeImg and pause play; later
        // calls repeat this.
        if (levelObstacles <= 0)
        {
            SoundsManager.Instance.StopMotor();
            SoundsManager.Instance.StopMarcha();
            GameStatus.fromBack = true;
            FadeImage.DOFade(1, 1);
            completeImg.gameObject.SetActive(true);
            playing = false;
        }
    }

    /// <summary>
    /// Creates one disabled instance per registered object of each type, parented under this
    /// controller, so each destroyed object has a replacement waiting.
    /// </summary>
    void SpawnItems()
    {
        coche1RotList = new List<GameObject>();
        coche2RotList = new List<GameObject>();
        coche3RotList = new List<GameObject>();
        coche4RotList = new List<GameObject>();
        taxiRotList = new List<GameObject>();
        for (int l = 0; l < coche1qty; l++)
        {
            GameObject item = Instantiate(coche1);
            item.SetActive(false);
            item.transform.parent = transform;
            coche1RotList.Add(item);
        }

        for (int l = 0; l < coche2qty; l++)
        {
            GameObject item = Instantiate(coche2);
            item.SetActive(false);
            item.transform.parent = transform;
            coche2RotList.Add(item);
        }

        for (int l = 0; l < coche3qty; l++)
        {
            GameObject item = Instantiate(coche3);
            item.SetActive(false);
            item.transform.parent = transform;
            coche3RotList.Add(item);
        }

        for (int l = 0; l < coche4qty; l++)
        {
            GameObject item = Instantiate(coche4);
            item.SetActive(false);
            item.transform.parent = transform;
            coche4RotList.Add(item);
        }

        for (int l = 0; l < taxiqty; l++)
        {
            GameObject item = Instantiate(taxi);
            item.SetActive(false);
            item.transform.parent = transform;
            taxiRotList.Add(item);
        }
    }

    public GameObject GetItem(items type)
    {
        GameObject item = null;
        switch (type)
        {
            case items.coche1:
                // Takes and removes the first pooled instance; the pool must not be empty, which
                // holds while each registered object draws only once.
                item = coche1RotList[0];
                coche1RotList.Remove(item);
                break;
            case items.coche2:
                item = coche2RotList[0];
                coche2RotList.Remove(item);
                break;
            case items.coche3:
                item = coche3RotList[0];
                coche3RotList.Remove(item);
                break;
            case items.coche4:
                item = coche4RotList[0];
                coche4RotList.Remove(item);
                break;
            case items.taxi:

                item = taxiRotList[0];
                taxiRotList.Remove(item);
                break;
            default:
                // Values outside the enum return null.
                return null;
        }

        return item;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
