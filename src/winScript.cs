using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; // Make sure to include the UI namespace

/// <summary>
/// Fades in the background, then the overlay, text and buttons; buttons only accept input once
/// fully opaque.
/// </summary>
public class winScript : MonoBehaviour
{
    public Image background; // Reference to the background image
    public Color backgroundColour; // The RGB colours of the background
    public Image blackOverlay; // Reference to the black overlay image
    public Color blackOverlayColour; // RGB colour details of the overlay
    public List<Graphic> textElements; // List of text elements for the win menu
    public List<CanvasGroup> buttoneElements; // List of button elements for the win menu
    public float fadeDuration = 2f; // Time to fully fade in (in seconds)
    
    private float alphaValue; // Variable to adjust the transparency
    private bool effectActive; // Checking if the effect is currently active
    public float timer = 0f;
    public float timerValue;

    void Start()
    {
        // The serialized background reference is always replaced by this object's own Image.
        background = GetComponent<Image>(); // Get the Image component
        effectActive = false; // Initially, the effect is not active

        // Set the initial state of the background to fully transparent
        backgroundColour = background.color;
        // Everything starts transparent in Start, so the fade begins on the first frame this
        // object is active.
        backgroundColour.a = 0f;
        background.color = backgroundColour;

        // Set the initial state of the overlay and text to fully transparent
        blackOverlayColour = blackOverlay.color;
        blackOverlayColour.a = 0f;
        blackOverlay.color = blackOverlayColour;

        foreach (Graphic item in textElements)
        {
            Color color = item.color;
            color.a = 0f;
            item.color = color;
        }

        // Initialize the buttons to be non-interactable
        foreach (CanvasGroup button in buttoneElements)
        {
            button.alpha = 0f;
            button.interactable = false;
            button.blocksRaycasts = false; // Ensure the buttons are not clickable initially
        }
    }

    void Update()
    {
        // Mark the effect active while the object is shown and the background is still transparent
        if (gameObject.activeInHierarchy && background.color.a == 0f)
        {
            // effectActive is set here but never read in this class.
            effectActive = true; // Activate the effect
        }

        // Handle fade-in logic
        if (backgroundColour.a < 1f)
        {
            // With fadeDuration 2, a 60 fps frame adds about 0.0083, so reaching full opacity
            // takes about 120 frames.
            backgroundColour.a += Time.deltaTime / fadeDuration; // Gradually increase alpha
            backgroundColour.a = Mathf.Clamp01(backgroundColour.a); // Clamp alpha between 0 and 1
            background.color = backgroundColour; // Apply changes to the background
        }
        else // Once the background is fully opaque, fade in the overlay and text
        {
            // The second stage runs only after the background hits 1, so the full fade takes about
            // twice fadeDuration.
            FadeInBlackOverlayAndText();
        }
    }

    private void FadeInBlackOverlayAndText()
    {
        // Fade in the black overlay
        if (blackOverlayColour.a < 1f) // Check if the overlay is not fully visible
        {
            blackOverlayColour.a += Time.deltaTime / fadeDuration; // Increase alpha gradually
            blackOverlayColour.a = Mathf.Clamp(blackOverlayColour.a, 0f, 1f); // Ensure alpha stays within bounds
            blackOverlay.color = blackOverlayColour; // Update the overlay color
        }

        // Fade in the text elements
        foreach (Graphic textElement in textElements)
        {
            Color textColor = textElement.color;
            if (textColor.a < 1f) // Check if the text is not fully visible
            {
                textColor.a += Time.deltaTime / fadeDuration; // Increase alpha gradually
                textColor.a = Mathf.Clamp01(textColor.a); // Clamp alpha between 0 and 1
                textElement.color = textColor; // Update the text element color
            }
        }

        // Fade in the buttons
        foreach (CanvasGroup button in buttoneElements)
        {
            if (button.alpha < 1f) // Check if the button is not fully visible
            {
                // Buttons share the overlay rate, so they finish together with it, about
                // fadeDuration after the background.
                button.alpha += Time.deltaTime / fadeDuration; // Increase alpha gradually
                button.alpha = Mathf.Clamp01(button.alpha); // Clamp alpha between 0 and 1

                // Enable button interactivity once the button is fully visible
                if (button.alpha >= 1f)
                {
                    // Interactivity is granted in the same frame alpha reaches 1 and is never
                    // taken away again.
                    button.interactable = true;
                    button.blocksRaycasts = true; // Allow the button to respond to input
                }
            }
        }
    }
}
