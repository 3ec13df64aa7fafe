/*
 * Fades a set of UI Images and Texts in each time the object is enabled, by alpha, by scale, or
 * both. OnEnable records each element's current alpha and scale and sets its starting look. Update
 * then interpolates back to the recorded values over FadeInDuration seconds. OnDisable puts the
 * recorded values back, so the next enable starts from the real originals. The recorded lists are
 * indexed in step with the Images and Texts arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class FadeInAnimationEffect : MonoBehaviour
{
    public Image[] Images;
    public Text[] Texts;

    public float FadeInDuration;

    public bool IsAlphaFadeIn;
    public bool IsScaleFadeIn;
    public float FadeInScale;

    /// <summary>
    /// Progress runs from 0 to 1 once per enable; the fade counts as finished only after the final
    /// values have been drawn.
    /// </summary>
    private bool isFadeInFinished;
    private float fadeInProgress;

    /// <summary>
    /// Filled at enable time with one entry per element, so the fade ends on the values set in the
    /// scene.
    /// </summary>
    private List<float> imageInitAlphas = new List<float>();
    private List<float> textInitAlphas = new List<float>();

    private List<Vector3> imageInitScales = new List<Vector3>();
    private List<Vector3> textInitScales = new List<Vector3>();

    void OnEnable()
    {
        isFadeInFinished = false;
        fadeInProgress = 0;

        // Alpha starts at 0 but RGB is kept. Text with alpha 0.8 begins invisible and ends at 0.8.
        if (IsAlphaFadeIn)
        {
            imageInitAlphas.Clear();
            foreach (var image in Images)
            {
                imageInitAlphas.Add(image.color.a);
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            }

            textInitAlphas.Clear();
            foreach (var text in Texts)
            {
                textInitAlphas.Add(text.color.a);
                text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
            }
        }

        // The start scale is the recorded scale times FadeInScale. With 0.5, a unit-scale image
        // starts at half size and grows.
        if (IsScaleFadeIn)
        {
            imageInitScales.Clear();
            foreach (var image in Images)
            {
                imageInitScales.Add(image.transform.localScale);
                image.transform.localScale = image.transform.localScale * FadeInScale;
            }
            
            textInitScales.Clear();
            foreach (var text in Texts)
            {
                textInitScales.Add(text.transform.localScale);
                text.transform.localScale = text.transform.localScale * FadeInScale;
            }
        }
    }

    /// <summary>
    /// Restoring here matters because an element disabled mid-fade would otherwise keep a partial
    /// alpha or scale. The next OnEnable would then record that as its original.
    /// </summary>
    void OnDisable()
    {
        if (IsAlphaFadeIn)
        {
            // Loops use the smaller of the array length and the recorded count, so an element
            // added to the arrays after OnEnable is skipped instead of reading past the list.
            var imageCount = Math.Min(Images.Length, imageInitAlphas.Count);
            var textCount = Math.Min(Texts.Length, textInitAlphas.Count);

            for (var i = 0; i < imageCount; i++)
            {
                var image = Images[i];
                var alpha = imageInitAlphas[i];
                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            }
            
            for (var i = 0; i < textCount; i++)
            {
                var text = Texts[i];
                var alpha = textInitAlphas[i];
                text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
            }
            

        }

        if (IsScaleFadeIn)
        {
            var imageCount = Math.Min(Images.Length, imageInitScales.Count);
            var textCount = Math.Min(Texts.Length, textInitScales.Count);

            for (var i = 0; i < imageCount; i++)
            {
                var image = Images[i];
                var scale = imageInitScales[i];
                image.transform.localScale = scale;
            }
            
            for (var i = 0; i < textCount; i++)
            {
                var text = Texts[i];
                var scale = textInitScales[i];
                text.transform.localScale = scale;
            }
            
        }
    }

    void Update()
    {
        if (!isFadeInFinished)
        {
            var canFinishFadeInAnimation = false;
            // Once progress passes 1 it is clamped. One last frame draws the exact originals, and
            // then updates stop.
            if (fadeInProgress > 1)
            {
                fadeInProgress = 1;
                canFinishFadeInAnimation = true;
            }

            if (IsAlphaFadeIn)
            {
                var imageCount = Math.Min(Images.Length, imageInitAlphas.Count);
                var textCount = Math.Min(Texts.Length, textInitAlphas.Count);

                for (var i = 0; i < imageCount; i++)
                {
                    var image = Images[i];
                    var imageInitAlpha = imageInitAlphas[i];
                    // Alpha rises linearly from 0. At half progress, an element recorded at 0.8
                    // shows 0.4.
                    var alpha = Mathf.Lerp(0, imageInitAlpha, fadeInProgress);
                    image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
                }
                
                for (var i = 0; i < textCount; i++)
                {
                    var text = Texts[i];
                    var textInitAlpha = textInitAlphas[i];
                    var alpha = Mathf.Lerp(0, textInitAlpha, fadeInProgress);
                    text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
                }
                
            }

            if (IsScaleFadeIn)
            {
                var imageCount = Math.Min(Images.Length, imageInitScales.Count);
                var textCount = Math.Min(Texts.Length, textInitScales.Count);

                for (var i = 0; i < imageCount; i++)
                {
                    var image = Images[i];
                    var imageInitScale = imageInitScales[i];
                    // Scale moves linearly from the shrunk or enlarged start to the recorded
                    // scale.
                    var scale = Vector3.Lerp(imageInitScale * FadeInScale, imageInitScale, fadeInProgress);
                    image.transform.localScale = scale;
                }
                
                for (var i = 0; i < textCount; i++)
                {
                    var text = Texts[i];
                    var textInitScale = textInitScales[i];
                    var scale = Vector3.Lerp(textInitScale * FadeInScale, textInitScale, fadeInProgress);
                    text.transform.localScale = scale;
                }
                
            }

            if (!canFinishFadeInAnimation)
            {
                // A 0.5 s duration at 60 fps adds about 0.033 per frame, about 30 frames in all.
                // With zero duration, progress becomes infinite on the first frame, and the next
                // frame clamps it and finishes.
                fadeInProgress += Time.deltaTime / FadeInDuration;
            }
            else
            {
                isFadeInFinished = true;
            }
        }
    }
}
