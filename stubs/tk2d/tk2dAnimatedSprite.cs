// Stand-in for 2D Toolkit's tk2dAnimatedSprite: no drawing; steps spriteId through `frames` at `fps` in game time while playing.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
    /// <summary>The clip: sprite ids shown in turn (empty: the sprite stays as it is).</summary>
    public int[] frames = new int[0];
    public float fps = 15f;
    public bool loop = true;

    protected bool playing;
    protected float clipTime;

    /// <summary>Plays the clip from its first frame.</summary>
    public void Play()
    {
        playing = true;
        clipTime = 0f;
        ShowFrame(0);
    }

    /// <summary>Stops on the current frame.</summary>
    public void Stop()
    {
        playing = false;
    }

    protected void ShowFrame(int index)
    {
        if (frames != null && frames.Length > 0)
        {
            _spriteId = frames[index];
        }
    }

    protected void Update()
    {
        if (!playing || frames == null || frames.Length == 0 || fps <= 0f)
        {
            return;
        }
        clipTime += Time.deltaTime;
        int index = (int)(clipTime * fps);
        if (index >= frames.Length)
        {
            if (!loop)
            {
                ShowFrame(frames.Length - 1);
                playing = false;
                return;
            }
            index %= frames.Length;
        }
        ShowFrame(index);
    }
}
