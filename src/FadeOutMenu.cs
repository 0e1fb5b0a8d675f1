/*
 * Fades the Image on this object from its starting alpha to zero over fadeDuration seconds, then
 * destroys the whole GameObject. If there is no Image, only this component is removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOutMenu : MonoBehaviour
{
    public float fadeDuration = 1f;

    private Image panelImage;
    private float timer = 0f;
    private Color originalColor;

    void Start()
    {
        panelImage = GetComponent<Image>();
        if (panelImage == null)
        {
            Destroy(this);
            return;
        }

        // Zapisz oryginalny kolor i stwórz kopię do modyfikacji alfa
        originalColor = panelImage.color;
    }

    void Update()
    {
        if (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // On the last frame, timer / fadeDuration can pass 1. Lerp clamps it, so alpha ends at
            // exactly 0.
            float alpha = Mathf.Lerp(originalColor.a, 0f, timer / fadeDuration);
            panelImage.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
