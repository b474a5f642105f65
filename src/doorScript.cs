/*
 * Makes a door that opens with a key. Trigger callbacks track whether the "Player"-tagged object
 * is inside the door's trigger and show or hide the prompt object. While the player is inside,
 * Update spends one of the player's keys and destroys the door on E or keypad Enter, or shows
 * "Locked" when no keys are left.
 */
using UnityEngine;
using TMPro;

public class doorScript : MonoBehaviour
{
    //create enums for states of the door
    public enum AllStates {open, closed}
    //public variable that stores the state fo the door
    public AllStates doorState;

    public GameObject textGameobject;
    public GameObject textReference;

    GameObject player;
    playerController playerScript;
    public bool collided;

    //on game start
    void Start()
    {
        collided = false;
        // Looks the player up by the object name "Player", so Start fails if no object with that
        // name exists when the door starts.
        player = GameObject.Find("Player");
        playerScript = player.GetComponent<playerController>();
    }

    // Update is called once per frame
    void Update()
    {
        if(collided)
        {
            if(playerScript.keyCount > 0)
            {
                textReference.GetComponent<TextMeshProUGUI>().text = "Press E to Open";
                if((Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.KeypadEnter)) && collided == true)
                {
                    playerScript.keyCount -= 1;
                    Destroy(gameObject);
                }
            }
            else if(Input.GetKeyDown(KeyCode.E)|| Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if(playerScript.keyCount <= 0 && collided == true)
                {
                    textReference.GetComponent<TextMeshProUGUI>().text = "Locked";
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            textGameobject.SetActive(true);
            collided = true;
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            // Sets the flag again on every physics step while the player stays inside the trigger.
            collided = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            Debug.Log("leave");
            collided = false;
            textGameobject.SetActive(false);
        }
    }
}
