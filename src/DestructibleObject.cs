/*
 * Registers itself with LevelController at Start so one hidden replacement of its itemType gets
 * pooled. On first contact with a Dino-tagged object it swaps itself for that replacement at the
 * same pose, counts as destroyed, awards points and plays sounds.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DestructibleObject : MonoBehaviour
{
    public LevelController.items itemType;

    public SoundsManager.sounds sound;
    private bool destroyed;

    private void Start()
    {
        LevelController.Instance.AddObstacles(1);
        LevelController.Instance.AddItemType(itemType);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The destroyed flag stops repeated contacts from drawing a second pooled item or counting
        // twice.
        if (!collision.transform.tag.Equals("Dino") || destroyed) return;

        destroyed = true;
        var item = LevelController.Instance.GetItem(itemType);
        item.transform.position = transform.position;
        item.transform.rotation = transform.rotation;
        item.transform.localScale = transform.localScale;
        item.SetActive(true);
        LevelController.Instance.AddObstacles(-1);
        // Integer Random.Range excludes its maximum, so 10 to 29 points.
        LevelController.Instance.AddScore(Random.Range(10, 30));
        SoundsManager.Instance.PlaySound(sound, 0.35f);
        if (Random.value < 0.25f)
        {
            SoundsManager.Instance.PlayAlarm();
        }
        gameObject.SetActive(false);
    }
}
