using UnityEngine;
using UnityEngine.SceneManagement;

public class buttonControler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void On_click(string level)
    {
        SceneManager.LoadScene(level);


    }

    public void on_quit()
    {
        Application.Quit();
    }
    public void random_level()
    {

            // Random.Range with ints excludes the max, so this picks build index 2, 3, 4 or 5.
            int level = Random.Range(2, 6);
            Debug.Log(level);

            SceneManager.LoadScene(level);
        
    }
}
