/*
 * A button that mutes or unmutes the sound-effect and music layers of the injected sound manager
 * and swaps an on icon and an off icon to match. It refreshes the icons at start, on the manager's
 * ready signal and after a short delay, and removes its listeners when destroyed.
 */
using DG.Tweening;
using ColorTwist;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

[RequireComponent(typeof(Button))]
public class MusicToggle : GameView
{
    [Inject]
    public TabTale.SoundManager SoundManager { get; set; }

    public Image MusicOnIcon;
    public Image MusicOffIcon;
    public bool ToggleMusic = true;
    public bool ToggleSound;

    Button m_Button;

    protected override void Start()
    {
        m_Button = GetComponent<Button>();
        m_Button.onClick.AddListener(OnMusicAndSoundToggle);

        // Icons are set now, again when the sound manager signals ready, and once more two
        // real-time seconds later if the toggle still exists, so a mute state loaded late still
        // shows.
        SoundManager.soundManagerReadySignal.AddListener(SetMusicAndSoundIcons);
        SetMusicAndSoundIcons();

        base.Start();

        DOVirtual.DelayedCall(2, delegate
        {
            if (this != null)
                SetMusicAndSoundIcons();

        }, true);
    }

    protected override void OnDestroy()
    {
        // The null checks let the object be destroyed before Start has run or without an injected
        // sound manager.
        if (m_Button != null)
        {
            m_Button.onClick.RemoveListener(OnMusicAndSoundToggle);
        }
        if (SoundManager != null)
        {
            SoundManager.soundManagerReadySignal.RemoveListener(SetMusicAndSoundIcons);
        }
    }

    void OnMusicAndSoundToggle()
    {
        // Each enabled layer flips on its own, so with both flags set and only one layer muted,
        // the two layers swap and stay out of step.
        if (ToggleSound)
        {
            if (SoundManager.IsLayerMuted(SoundLayer.Main))
            {
                SoundManager.UnMuteSoundLayer(SoundLayer.Main);
            }
            else
            {
                SoundManager.MuteSoundLayer(SoundLayer.Main);
            }
        }
        if (ToggleMusic)
        {
            if (SoundManager.IsLayerMuted(SoundLayer.Music))
            {
                SoundManager.UnMuteSoundLayer(SoundLayer.Music);
            }
            else
            {
                SoundManager.MuteSoundLayer(SoundLayer.Music);
            }
        }

        SetMusicAndSoundIcons();
    }

    void SetMusicAndSoundIcons()
    {
        bool val = false;
        
        // With ToggleSound set, the icon follows only the Main layer even if music is toggled too;
        // with neither flag set, the on icon shows.
        if(ToggleSound)
        {
            val = SoundManager.IsLayerMuted(SoundLayer.Main);
        }
        else if(ToggleMusic)
        {
            val = SoundManager.IsLayerMuted(SoundLayer.Music);
        }

        if(!val)
        {
            MusicOnIcon.gameObject.SetActive(true);
            MusicOffIcon.gameObject.SetActive(false);
        }
        else
        {
            MusicOnIcon.gameObject.SetActive(false);
            MusicOffIcon.gameObject.SetActive(true);
        }
    }
}
