/*
 * Moves the player from raw input and reacts to tagged objects. Update reads the axes into
 * movement and lastMovementDirection, which creatureManager reads to judge facing, and drives the
 * animator. FixedUpdate moves the Rigidbody2D only while playable. Triggers count keys, show the
 * win screen or toggle the gameManager object, and touching a "Creature" freezes time and shows
 * the lose screen.
 */
using UnityEngine;
using TMPro;

public class playerController : MonoBehaviour
{
    /// <summary>
    /// Keeps its value while the player stands still, since it changes only on nonzero input.
    /// </summary>
    public Vector2 lastMovementDirection { get; private set; }  // To track last movement direction
    public bool playable;

    public float moveSpeed;
    public Rigidbody2D rb;
    public Vector2 movement;

    float inputX;
    float inputY;

    public Animator animator;

    public int keyCount = 0;

    public TextMeshProUGUI textMeshProUGUI;

    public GameObject winUI;

    public GameObject loseUI;

    public GameObject gameManager;

    void Update()
    {
        textMeshProUGUI.text = keyCount.ToString();

        inputX = Input.GetAxisRaw("Horizontal");
        inputY = Input.GetAxisRaw("Vertical");

        // The axes are read whether or not the player is playable, so movement keeps following
        // input after DisablePlayerControls zeroes it. Only the motion and animation are gated.
        movement.x = inputX;
        movement.y = inputY;

        // Update last movement direction if the player is moving
        if (movement != Vector2.zero)
        {
            lastMovementDirection = movement.normalized;
        }

        // set animation
        if (playable)
        {
            if (inputX == 0 && inputY == 0)
        {
            animator.SetBool("isIdle", true);
            animator.SetBool("isMoving", false);
        }
        else
        {
            animator.SetBool("isIdle", false);
            animator.SetBool("isMoving", true);
        }
        }
        
    }

    void FixedUpdate()
    {
        if(playable)
        {
            // Raw axes give -1, 0 or 1, so a diagonal of (1, 1) moves about 1.41 times moveSpeed
            // per second.
            rb.MovePosition(rb.position + movement * moveSpeed * Time.fixedDeltaTime);
        }
        else
        {
            rb.velocity = Vector2.zero;
        }
    }

    private void DisablePlayerControls()
    {
        playable = false;

        // Make the player idle after they lose
        movement = Vector2.zero;
        rb.velocity = Vector2.zero;
        animator.SetBool("isIdle", true);
        animator.SetBool("isMoving", false);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Key") //collected
        { 
            keyCount += 1;
            Destroy(collision.gameObject);
        }

        if(collision.gameObject.tag == "Finish")
        {
            winUI.SetActive(true);
            DisablePlayerControls();
        }

        if(collision.gameObject.tag == "Sensor")
        {
            Debug.Log("works");
            gameManager.SetActive(true);
        }

        if(collision.gameObject.tag == "WinStage")
        {
            gameManager.SetActive(false);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Creature")
        {
            // With the time scale at 0, FixedUpdate stops running, and MenuManager ignores Escape
            // once playable is cleared.
            Time.timeScale = 0f;
            loseUI.SetActive(true);
            DisablePlayerControls();
        }
    }
}
