/*
 * Runs a music room where five instruments each toggle a looping audio layer. Start parses the
 * table asset, picks a random music set and requests its bundle, and AssetBundleReady then starts
 * one muted looping channel per listed clip. AssetBundleReady also plays the intro voice-over with
 * the instruments and toolbar locked. OnSnEvent chains the intro into two help voice-overs and
 * unlocks input when the second one finishes. Update lets the player cut the current voice-over
 * short, and OnClick mutes or unmutes an instrument's current layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PsMusic : MonoBehaviour
{
    public TextAsset _PsMusicTable;

    public GameObject _Drums;
    public GameObject _Guitar;
    public GameObject _Piano;
    public GameObject _Sax;
    public GameObject _Trumpet;

    public AudioClip _ShortIntroVO;
    public AudioClip _LongIntroVO;
    public AudioClip[] _HelpVOs;

    /// <summary>
    /// Chosen in Start from the randomly picked record and read in AssetBundleReady, so it must be
    /// set before the bundle callback runs.
    /// </summary>
    private UtTable mMusicSetTable;
    /// <summary>
    /// One slot per instrument, where music set record i fills slot i; OnClick reads slots 0 to 4.
    /// </summary>
    private InstrumentData[] mInstrumentData;

    private CoIdleManager mIdleMgr;
    private UiXsAppButtons mToolbarInterface;

    /// <summary>
    /// Decides which clip counts as the intro and which input can skip it in Update.
    /// </summary>
    private bool mbLongIntro = true;

    private void Start()
    {
        Dictionary<string, UtTable> tableCollection = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign(_PsMusicTable.bytes, tableCollection);
        UtTable kitTable = tableCollection["tnPsMusic"];
        // Range with int bounds excludes the upper bound, so any record from 0 to count minus 1
        // can be picked.
        int randomLevel = UnityEngine.Random.Range(0, kitTable.GetRecordCount());
        string backgroundBundle = kitTable.GetValue<string>(kitTable.GetFieldIndex("tfBundleName"), randomLevel);
        string backgroundTable = kitTable.GetValue<string>(kitTable.GetFieldIndex("tfTableName"), randomLevel);
        // The picked record names another table in the same collection, and that table lists each
        // instrument's clips.
        mMusicSetTable = tableCollection[backgroundTable];
        string backgroundFilePath = "RS_DATA/" + backgroundBundle;

        RsResourceManager.Load(backgroundFilePath, new RsResourceEventHandler(this, "AssetBundleReady"));
    }

    public void AssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
    {
        // Every load event other than COMPLETE is ignored.
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {
            Debug.Log("Bundle loaded");
            RsBundle inBundle = (RsBundle)inFile;

            mInstrumentData = new InstrumentData[5];
            
            SnSettings settings = new SnSettings();
            // The same settings object is reused for every channel, and only _Channel changes per
            // iteration.
            settings._Pool = "Instrument_Pool";

            for (int i = 0; i < mMusicSetTable.GetRecordCount(); ++i)
            {
                mInstrumentData[i] = new InstrumentData();
                int MusicClipFieldIndex = mMusicSetTable.GetFieldIndex("tfMusicClip");
                int MusicClipFieldCount = mMusicSetTable.GetArraySize(MusicClipFieldIndex, i);
                mInstrumentData[i].mSnChannel = new SnChannel[MusicClipFieldCount];

                for (int j = 0; j < MusicClipFieldCount; ++j)
                {
                    // Gives each channel a unique name, e.g. instrument 2 and clip 1 give
                    // PsMusicInstrument2Channel1.
                    settings._Channel = "PsMusicInstrument" + i + "Channel" + j;
                    mInstrumentData[i].mSnChannel[j] = SnChannel.AddChannel(settings);
                    mInstrumentData[i].mSnChannel[j].Acquire();
                    string clipName = mMusicSetTable.GetArrayElementValue<string>(MusicClipFieldIndex, i, j);
                    mInstrumentData[i].mSnChannel[j].pClip = (AudioClip)inBundle.Load(clipName);
                    // Every clip starts looping at volume 0 at the same moment, so OnClick only
                    // changes volume and never starts playback.
                    mInstrumentData[i].mSnChannel[j].pLoop = true;
                    mInstrumentData[i].mSnChannel[j].pVolume = 0f;
                    mInstrumentData[i].mSnChannel[j].Play();
                }
            }

            mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");

            ObClickable.pGlobalActive = true;

            // Instruments stay unclickable until the second help voice-over ends in OnSnEvent.
            SetInstrumentsActive(false);

            RsResourceManager.DestroyLoadScreen();

            ProductData.Init();

            mIdleMgr.StartIdles();

            // A player without the finished tutorial hears the long intro, and OnSnEvent records
            // the tutorial only when that intro stops or ends.
            mbLongIntro = !ProductData.TutorialComplete( "PsMusic" );
            Debug.Log("mbLongIntro: " + mbLongIntro);

            if (mbLongIntro)
            {
                SnChannel.Play( _LongIntroVO, "VO_Pool", true, gameObject );
            } else
            {
                SnChannel.Play( _ShortIntroVO, "VO_Pool", true, gameObject );
            }

            mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
            mToolbarInterface.SetInteractive(false);

            SnChannel.SetGlobalVolumeReduction("VO_Pool", "VOChannel", 0.8f);
        }
    }

    private void OnSnEvent(SnEvent sndEvent)
    {
        // STOP is handled like END, so a voice-over stopped early moves the sequence on just as a
        // finished one does.
        if (sndEvent.mType == SnEventType.STOP || sndEvent.mType == SnEventType.END)
        {
            if (sndEvent.mClip == _ShortIntroVO || sndEvent.mClip == _LongIntroVO)
            {
                Debug.Log("intro VO ended");
                if ( ! ProductData.TutorialComplete( "PsMusic" ) )
                {
                    ProductData.AddTutorial( "PsMusic" );
                }
                SnChannel.Play(_HelpVOs[0], "VO_Pool", true, gameObject);
            } else if (sndEvent.mClip == _HelpVOs[0])
            {
                Debug.Log("intro help VO ended");
                SnChannel.Play(_HelpVOs[1], "VO_Pool", true, gameObject);
            } else if (sndEvent.mClip == _HelpVOs[1])
            {
                // Also reached after the help button replays help 0 and the chain runs through
                // help 1 again.
                SetInstrumentsActive(true);
                mToolbarInterface.SetInteractive(true);
            }
        }
    }

    private void Update()
    {
        SnIChannel voSoundChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");

        if (Input.GetMouseButtonUp(0) && UiInterface.mClickProcessedFrame != Time.frameCount)
        {
            Debug.Log("Mouse button up");

            Debug.Log("mbLongIntro: " + mbLongIntro);

            Debug.Log("voSoundChannel.pIsPlaying: " + voSoundChannel.pIsPlaying);
        }

        // With the long intro only Space skips, and with the short intro only a left-button
        // release that no UI item handled this frame skips; either way the channel must be
        // playing. Because && binds tighter than ||, the clip test reads as long intro with its
        // own clip, or short intro with its clip, or either help clip in any mode.
        if (((mbLongIntro && Input.GetKeyDown(KeyCode.Space) && voSoundChannel.pIsPlaying)                                                    ||
              (!mbLongIntro && Input.GetMouseButtonUp( 0 ) && voSoundChannel.pIsPlaying && UiInterface.mClickProcessedFrame != Time.frameCount) ) &&
              (mbLongIntro && voSoundChannel.pClip == _LongIntroVO || !mbLongIntro && voSoundChannel.pClip == _ShortIntroVO || voSoundChannel.pClip == _HelpVOs[0] || voSoundChannel.pClip == _HelpVOs[1]))
        {
            Debug.Log("intro VO stopped");
            voSoundChannel.Stop();
        }
    }

    public void ProcessClicked(UiItem item)
    {
        Debug.Log("clicked item name: " + item.GetName());
        mIdleMgr.ResetIdles();
        string itemName = item.GetName();
        if (itemName == "XsBtnHelp")
        {
            // Replays from help 0, so OnSnEvent goes on into help 1 afterward.
            SnChannel.Play(_HelpVOs[0], "VO_Pool", true, gameObject);
        }
        else if (itemName == "XsBtnBack")
        {
            QuitGame();
        }
    }

    public void OnClick(GameObject obj)
    {
        Debug.Log("objName: " + obj.name);
        // Indices follow the music set record order: guitar 0, drums 1, sax 2, trumpet 3, piano 4.
        int instrumentIndex = 0;
        GameObject instrument = null;
        switch (obj.name)
        {
            case "PfPsDrums":
                instrumentIndex = 1;
                instrument = _Drums;
                break;
            case "PsGuitarRoot":
                instrumentIndex = 0;
                instrument = _Guitar;
                break;
            case "PfPsPiano":
                instrumentIndex = 4;
                instrument = _Piano;
                break;
            case "PfPsSaxophone":
                instrumentIndex = 2;
                instrument = _Sax;
                break;
            case "PfPsTrumpet":
                instrumentIndex = 3;
                instrument = _Trumpet;
                break;
            default:
                break;
        }

        int instrumentChannelIndex = mInstrumentData[instrumentIndex].mCurrChannelIndex;

        // Volume 0 means the current layer is muted, so it is unmuted and animated; otherwise it
        // is muted and its animation stops.
        if (mInstrumentData[instrumentIndex].mSnChannel[instrumentChannelIndex].pVolume == 0f)
        {
            mInstrumentData[instrumentIndex].mSnChannel[instrumentChannelIndex].pVolume = 1f;
            instrument.animation.Play();
            Debug.Log("mInstrumentData[instrumentIndex].mCurrChannelIndex:" + mInstrumentData[instrumentIndex].mCurrChannelIndex);
        } else
        {
            mInstrumentData[instrumentIndex].mSnChannel[instrumentChannelIndex].pVolume = 0f;
            // Moves to the next clip only on muting and cycles through 0, 1 and 2; e.g. muting at
            // index 2 gives (2 + 1) % 3 = 0. Each instrument record therefore needs at least three
            // clips.
            mInstrumentData[instrumentIndex].mCurrChannelIndex = (mInstrumentData[instrumentIndex].mCurrChannelIndex + 1) % 3;
            instrument.animation.Stop();
        }

    }

    /// <summary>
    /// Switches the clickable component on all five instruments together; the guitar is found by
    /// its scene name PsGuitarRoot rather than through _Guitar.
    /// </summary>
    private void SetInstrumentsActive(bool bActive)
    {
        ObClickable drumClickable = (ObClickable)_Drums.GetComponent("ObClickable");
        drumClickable._Active = bActive;

        ObClickable guitarClickable = (ObClickable)GameObject.Find("PsGuitarRoot").GetComponent("ObClickable");
        guitarClickable._Active = bActive;

        ObClickable pianoClickable = (ObClickable)_Piano.GetComponent("ObClickable");
        pianoClickable._Active = bActive;

        ObClickable saxClickable = (ObClickable)_Sax.GetComponent("ObClickable");
        saxClickable._Active = bActive;

        ObClickable trumpetClickable = (ObClickable)_Trumpet.GetComponent("ObClickable");
        trumpetClickable._Active = bActive;
    }

    private void QuitGame()
    {
        SnChannel.StopAll();
        mToolbarInterface.SetVisibility(false);

        AvAvatar.pStartLocation = "PfMarker_MusicHouseExit";
        RsResourceManager.LoadLevel("Town");
    }
}
