using UnityEngine;
using UnityEngine.SceneManagement;

public class PreloadGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
            // Reading Instance creates the persistent Updater before scene 1 loads.
            Updater.Instance.gameObject.SetActive(true);
        SceneManager.LoadScene(1);
    }
}
