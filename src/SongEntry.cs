/*
 * Draws one song card (a background plus artist, title and difficulty texts) shifted by
 * PixelOffset and faded by Opacity, and can slide and fade it over time. Start finds the child
 * parts and records their rest positions. Every Update then re-applies offset, colours and texts,
 * and while an animation runs it interpolates toward the goal set by Animate. The interpolated
 * values are computed at the end of Update, so they reach the screen on the following frame.
 */
using System;
using System.Linq;
using UnityEngine;

public class SongEntry : MonoBehaviour
{
    public Vector2 PixelOffset;
    public float Opacity = 1;
    public string Artist, Title, Difficulty;

    ScalableGUITexture background;
    Vector2 defBackground;

    ScalableGUIText artistText;
    FittingGUIText fitArtist;
    Vector2 defArtist;

    ScalableGUIText titleText;
    FittingGUIText fitTitle;
    Vector2 defTitle;

    ScalableGUIText diffText;
    FittingGUIText fitDiff;
    Vector2 defDiff;

    Vector2 start, target;
    float animTimeEnd, animTime;

    float startOpacity, targetOpacity;

    bool destroyOnFinish;

    // Use this for initialization
    void Start()
    {
        background = GetComponentInChildren<ScalableGUITexture>();

        // Single throws unless exactly one child component has each name, so the card needs
        // exactly one ArtistText, one TitleText and one DiffText child.
        artistText = GetComponentsInChildren<ScalableGUIText>().Where(o => o.name == "ArtistText").Single();
        titleText = GetComponentsInChildren<ScalableGUIText>().Where(o => o.name == "TitleText").Single();
        diffText = GetComponentsInChildren<ScalableGUIText>().Where(o => o.name == "DiffText").Single();

        fitArtist = GetComponentsInChildren<FittingGUIText>().Where(o => o.name == "ArtistText").Single();
        fitTitle = GetComponentsInChildren<FittingGUIText>().Where(o => o.name == "TitleText").Single();
        fitDiff = GetComponentsInChildren<FittingGUIText>().Where(o => o.name == "DiffText").Single();

        // Rest positions are captured once and Update adds PixelOffset to them each frame, so
        // repeated moves never accumulate drift.
        defBackground = background.PixelInset.position;
        defArtist = artistText.PixelOffset;
        defTitle = titleText.PixelOffset;
        defDiff = diffText.PixelOffset;

        // Applying the fields once here makes values set before Start, such as those from the
        // selector's CreateEntry, show on the first frame.
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        // The background is grey and uses half the alpha of the texts.
        background.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, Opacity * 0.5f);
        artistText.guiText.color = new Color(1, 1f, 1f, Opacity);
        titleText.guiText.color = new Color(1, 1f, 1f, Opacity);
        diffText.guiText.color = new Color(1, 1f, 1f, Opacity);

        background.PixelInset = new Rect(defBackground.x + PixelOffset.x, defBackground.y + PixelOffset.y, background.PixelInset.width, background.PixelInset.height);

        artistText.PixelOffset = defArtist + PixelOffset;
        titleText.PixelOffset = defTitle + PixelOffset;
        diffText.PixelOffset = defDiff + PixelOffset;

        fitArtist.Text = Artist;
        fitTitle.Text = Title;
        fitDiff.Text = Difficulty;

        if (IsAnimating)
        {
            animTime += Time.deltaTime;
            if (animTime >= animTimeEnd)
            {
                // Clamping makes t exactly 1 on the last frame, so the card lands on its target
                // offset and opacity. For example, a time of 0.25 with 0.1-second frames gives t
                // of 0.4, 0.8 and then 1 rather than 1.2.
                animTime = animTimeEnd;
                IsAnimating = false;

                if (destroyOnFinish)
                {
                    // The interpolation below still runs this frame after the destroy request.
                    DestroyObject(gameObject);
                }
            }

            float t = animTime / animTimeEnd;

            Vector2 diff = target - start;
            // This is a linear blend: start (0,0), target (0,-255) and t 0.4 give (0,-102).
            PixelOffset = diff * t + start;

            float opacityDiff = targetOpacity - startOpacity;
            Opacity = opacityDiff * t + startOpacity;
        }
    }

    public Vector2 Size
    {
        get
        {
            // The card size is fixed, and the selector uses it to space cards one step apart.
            return new Vector2(500f, 250f);
        }
    }

    public void Animate(Vector2 target, float time, float targetOpacity, bool destroyOnFinish)
    {
        // The animation starts from the current offset and opacity, so calling Animate again
        // mid-way continues from wherever the card is.
        start = PixelOffset;
        this.target = target;
        animTimeEnd = time;
        animTime = 0;

        startOpacity = Opacity;
        this.targetOpacity = targetOpacity;

        IsAnimating = true;

        this.destroyOnFinish = destroyOnFinish;
    }

    public bool IsAnimating
    {
        get;
        private set;
    }
}
