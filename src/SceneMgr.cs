/*
 * Holds the game's shared runtime state in static fields and gives scene scripts one place to
 * reach it: the player, audio sources, the fader, the save-data component, the color-switching
 * objects and the stage tables. Managers such as the SFX and BGM sources, the font manager,
 * CoreValues and the GameData component are found by GameObject name on first request and then
 * cached. A color switch runs through ApplyObjsByTheColor. It hides objects whose sprite matches
 * the chosen color by moving them to the InactiveObject layer and recording their old layer in a
 * shared list, restores them later, and CalcBoundaryOfMap reads the same list to size the map.
 * LoadLevel hands a load to the fader and blocks further loads until SetLevel clears the flag,
 * while the no-fade variant resets level state and loads at once. LoadDB builds the chapter, stage
 * and text tables from CSV and writes them as a binary pack, and LoadPak reads that pack back into
 * infoPak, which every lookup and unlock query scans.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zlib;
using UnityEngine.SceneManagement;

public static class SceneMgr
{
    //========================================================================
    // defines
    //========================================================================

    public struct sInactvObj
    {
        /// <summary>
        /// The ColorSelector is the key: AddInactiveObj, DeleteInactiveObj and GetInactiveLayer all
        /// match entries by this reference alone.
        /// </summary>
        public ColorSelector colorSelector;

        /// <summary>
        /// Layer the object was on before ApplyObjsByTheColor moved it to the InactiveObject layer;
        /// GetInactiveLayer hands it back when the object becomes active again.
        /// </summary>
        public int layer;

        public sInactvObj( ColorSelector colSel = null, int layer = 0 )
        {
            this.colorSelector = colSel;
            this.layer         = layer;
        }
    }
    
    /// <summary>
    /// Values run 0 to 5 in declaration order. LoadDB stores them as gameID in langMap, and the
    /// private GetText casts an ID back to choose a text column, falling back to English for any
    /// value outside this set.
    /// </summary>
    public enum GameLanguage
    {
        English = 0,

        French,

        German,

        Italian,

        Japanese,

        Spanish,
    }

    /// <summary>
    /// Marked serializable because BinaryFormatter writes the whole pack in ExportCSVtoPak and
    /// reads it in LoadPak. Adding, removing or renaming fields here or in the nested structs
    /// changes the stored layout and can stop an older info resource from deserializing, so
    /// regenerate it with LoadDB after such a change.
    /// </summary>
    [System.Serializable]
    public struct InfoPak
    {
        //---------------------------------------
        // Chapter info
        //---------------------------------------
        public List<ChapterInfo> chapterInfo;

        //---------------------------------------
        // Stage info
        //---------------------------------------
        public List<StageInfo> stageInfo;

        //---------------------------------------
        // Text info
        //---------------------------------------
        public List<TextInfo> textInfo;

        //---------------------------------------
        // LangMap info
        //---------------------------------------
        public List<LangMap> langMap;
    }

    /// <summary>
    /// One row of the ch table. chapterHashCode is generateHash of chapterName, computed once in
    /// LoadDB so lookups compare a uint rather than strings. An empty unlockStageName means no
    /// stage must be cleared, and a negative unlockCoinID means no key coin is needed, as
    /// CheckUnlockedChapter reads them.
    /// </summary>
    [System.Serializable]
    public struct ChapterInfo
    {
        public int    chapterID;

        public string chapterName;
        
        //---------------------------------------
        // for speeding up
        //---------------------------------------
        public uint   chapterHashCode;

        public string unlockStageName;
        
        public short  unlockCoinID;

        /// <summary>
        /// Cast to BGMSelector.BGMTrack by BGMPlayForTheStage.
        /// </summary>
        public int    BGMID;
    }
    
    /// <summary>
    /// One row of the sg table. chapterName is not read from the CSV but looked up from chapterInfo
    /// by chapterID, so the chapter table must already be loaded. Both hash codes are generateHash
    /// of the names, matching the hashes callers pass to the lookups.
    /// </summary>
    [System.Serializable]
    public struct StageInfo
    {
        public int    chapterID;

        public string stageName;

        public string chapterName;

        //---------------------------------------
        // for speeding up
        //---------------------------------------
        public uint   stageHashCode;

        public uint   chapterHashCode;

        //---------------------------------------
        // for unlock
        //---------------------------------------
        public string unlockStageName;
        
        /// <summary>
        /// Number of normal-type coins the save must hold before CheckUnlockedStage opens the
        /// stage; 0 requires none.
        /// </summary>
        public int    unlockItemNum;

        //---------------------------------------
        // for track
        //---------------------------------------
        public float  standardSec;

        public string stageTitle;
    }

    /// <summary>
    /// One row of the txt table: textID in column 0, then one column per GameLanguage in enum
    /// order, which the private GetText selects by game language ID.
    /// </summary>
    [System.Serializable]
    public struct TextInfo
    {
        public int textID;

        public string enText;

        public string frText;

        public string deText;

        public string itText;

        public string jpText;

        public string esText;
    }

    /// <summary>
    /// Pairs a SystemLanguage value with a GameLanguage value; GetGameLangID and GetUnityLangID
    /// search langMap linearly in either direction.
    /// </summary>
    [System.Serializable]
    public struct LangMap
    {
        //---------------------------------------
        // IDs for both of language
        //---------------------------------------
        public int unityID; // fix value of Unity system

        public int gameID; // depend on game(each updates)
    }

    //========================================================================
    // Variables
    //========================================================================

    static Transform[]    allObjects;

    /// <summary>
    /// Set by SetPlayerObj together with playerScr. The player checks below return early when
    /// either one is null.
    /// </summary>
    static GameObject     player    = null; 

    static Player3D       playerScr = null;

    static LayerMask      whatIsIgnore;

    /// <summary>
    /// colorBtns and colorRTMs are parallel arrays: ApplyObjsByTheColor reads the color of button i
    /// and moves rect i, so both need the same length and order.
    /// </summary>
    static Image[]        colorBtns = null;

    static RectTransform[] colorRTMs = null;

    static SceneFadeInOut fader;

    /// <summary>
    /// Color objects currently hidden by a color switch, each with its previous layer. Entries are
    /// unique per ColorSelector, and ResetLevel empties the list before every load without fading.
    /// </summary>
    static List<sInactvObj> inactiveList = new List<sInactvObj>();

    static List<GameObject> dontDestroyList = new List<GameObject>();

    /// <summary>
    /// Baseline anchored Y taken from the first non-null rect in SetColorBtns; the button for the
    /// current color sits 15 above it.
    /// </summary>
    static float          orgColorBtnY = 0.0f;

    /// <summary>
    /// Registered color-switching objects, kept unique by AddColorObj; ApplyObjsByTheColor iterates
    /// a copy of this list together with the hidden ones.
    /// </summary>
    static List<ColorSelector> colorObjs = new List<ColorSelector>();

    /// <summary>
    /// Colors applied while a combo is running. checkInvisibleTheColor treats them like the
    /// background color; the list grows only through AddComboTheColor and empties only in
    /// ClearComboColors.
    /// </summary>
    static List<Color>    comboApplyColors = new List<Color>();

    /// <summary>
    /// Starts as a zero-size box at the origin and keeps the last computed value when
    /// CalcBoundaryOfMap finds nothing to measure.
    /// </summary>
    static Bounds         bndsOfMap = new Bounds( Vector3.zero, Vector3.zero );

    /// <summary>
    /// -1 marks a level loaded by name; RestartLevel then reloads levelName instead of an index.
    /// </summary>
    static int            levelIndex = -1;

    static string         levelName = string.Empty;
    
    static string         stageName = string.Empty;

    static string         chapterName = string.Empty;

    /// <summary>
    /// Set when a faded load starts and cleared only by SetLevel; while it is set, LoadLevel and
    /// RestartLevel do nothing.
    /// </summary>
    static bool           isLoading = false;

    static CoreValues     coreValues = null;

    /// <summary>
    /// Filled only by GetGameDB. Several methods read this field directly instead of calling
    /// GetGameDB, so until something calls it they take their no-database branch: volumes read as
    /// 1, texts as empty, and no stage counts as cleared.
    /// </summary>
    static GameDB         gameDB = null;

    static FontManager    fontManager = null;

    static GameObject     comboBarTutorialImg = null;
    
    static EffectCash     effectCash = null;

    //========================================================================
    // For game data info
    //========================================================================

    static string infoFileName = "info";

    /// <summary>
    /// Filled by LoadPak from the info resource or rebuilt by LoadDB from CSV. One of them must run
    /// before any table lookup below, since the lists start out null.
    /// </summary>
    public static InfoPak infoPak;

    static DontDestroyList destroyList = null;

    //========================================================================
    // For BGM management
    //========================================================================

    static AudioSource bgmManager = null;

    static BGMList bgmList        = null;

    static AudioSource sfxManager = null;

    static SfxList sfxList        = null;

    /// <summary>
    /// Created lazily by InitInput; UpdateInput replaces it unconditionally with a freshly
    /// initialized instance.
    /// </summary>
    static CS2Input cs2Input      = null;

    /// <summary>
    /// Creates and initializes the input wrapper only on the first call, so repeat calls keep the
    /// same instance.
    /// </summary>
    public static void InitInput()
    { 
        if( cs2Input == null ){
            cs2Input = new CS2Input();
            cs2Input.Init();
        }
    }

    public static CS2Input Input()
    { 
        InitInput();
        return cs2Input;
    }

    /// <summary>
    /// Unlike InitInput, this always builds a new instance and discards the current one.
    /// </summary>
    public static void UpdateInput()
    { 
        cs2Input = new CS2Input();
        cs2Input.Init();
    }

    public static void SetComboBarTutorialImg( GameObject obj )
    {
        comboBarTutorialImg = obj;
    }

    public static GameObject GetComboBarTutorialImg()
    {
        return comboBarTutorialImg;
    }

    /// <summary>
    /// Stores both arrays and records the baseline Y from the first rect that is not null; a null
    /// rtms leaves the previous baseline in place.
    /// </summary>
    public static void SetColorBtns( Image[] btns, RectTransform[] rtms )
    {
        colorBtns = btns;
        colorRTMs = rtms;
        if ( rtms != null ){
            for ( int i = 0; i < rtms.Length ; ++i ){
                if ( rtms[i] != null ){
                    orgColorBtnY = rtms[i].anchoredPosition.y;
                    break;
                }
            }
        }
    }

    public static void SetEffectCash( EffectCash cash )
    {
        effectCash = cash;
    }

    public static EffectCash GetEffectCash()
    {
        return effectCash;
    }

    /// <summary>
    /// set default DontDestroyObj
    /// ( these will destroy at level loaded )
    /// </summary>
    public static void SetDestroyList( DontDestroyList dlist )
    {
        destroyList = dlist;
    }

    /// <summary>
    /// Returns false, so the debug shortcuts in CheckUnlockedStage and CheckUnlockedChapter never
    /// take effect.
    /// </summary>
    public static bool IsDebugMode()
    {
        return false;
    }

    /// <summary>
    /// get SFX manager
    /// </summary>
    public static AudioSource GetSfxMgr()
    {
        // Looks up the GameObject named SfxManager on first use and caches its AudioSource, along
        // with the SfxList on the same object. When the object is missing, null is returned and
        // the search repeats on the next call.
        if ( sfxManager == null ){
            GameObject obj = GameObject.Find( "SfxManager" );
            if ( obj != null ){
                sfxManager = obj.GetComponent<AudioSource>();

                sfxList = obj.GetComponent<SfxList>();
            }
        }

        return sfxManager;
    }

    /// <summary>
    /// Applies the volume to the live source and also writes it to the save options, so later
    /// SfxPlay calls use it; SetSfxVolumeWithoutDB only changes the source.
    /// </summary>
    public static void SetSfxVolume( float vol )
    {
        AudioSource sfxm = GetSfxMgr();
        if ( sfxm != null ){
            sfxm.volume = vol;
        }

        if ( gameDB != null ){
            gameDB.savData.options.sfxVolume = vol;
        }
    }

    public static void SetSfxVolumeWithoutDB( float vol )
    {
        AudioSource sfxm = GetSfxMgr();
        if ( sfxm != null ){
            sfxm.volume = vol;
        }
    }

    public static float GetSfxVolume()
    {
        return ( gameDB != null ) ? gameDB.savData.options.sfxVolume : 1.0f;
    }

    /// <summary>
    /// The enum value is used directly as an index into sfxSet, and an index past the end pauses
    /// the source and returns without playing. The one-shot volume comes from the saved options, or
    /// 1 when gameDB is not yet known.
    /// </summary>
    public static void SfxPlay( SfxList.Sfx sfxID )
    {
        AudioSource sfxm = GetSfxMgr();
        int sfxidx = ( int )sfxID;
        if ( sfxList.sfxSet.Length <= sfxidx ){
            sfxm.Pause();
            sfxm.clip = null;
            return;
        }
        sfxm.Pause();
        sfxm.clip = null;
        sfxm.PlayOneShot( sfxList.sfxSet[ sfxidx ], ( gameDB != null ) ? gameDB.savData.options.sfxVolume : 1.0f );
    }

    /// <summary>
    /// Plays any clip under the same saved-volume rule; a null clip returns before the manager is
    /// looked up.
    /// </summary>
    public static void SfxPlay( AudioClip sfxClip )
    {
        if ( sfxClip == null ){
            return;
        }
        AudioSource sfxm = GetSfxMgr();

        sfxm.Pause();
        sfxm.clip = null;
        sfxm.PlayOneShot( sfxClip, ( gameDB != null ) ? gameDB.savData.options.sfxVolume : 1.0f );
    }

    public static float GetBGMVolume()
    {
        return ( gameDB != null ) ? gameDB.savData.options.musicVolume : 1.0f;
    }

    /// <summary>
    /// get BGM manager
    /// </summary>
    public static AudioSource GetBGMMgr()
    {
        // Follows the same pattern as GetSfxMgr: the object named BGMManager is cached together
        // with its BGMList.
        if ( bgmManager == null ){
            GameObject obj = GameObject.Find( "BGMManager" );
            if ( obj != null ){
                bgmManager = obj.GetComponent<AudioSource>();
                bgmList    = obj.GetComponent<BGMList>();
            }
        }

        return bgmManager;
    }

    /// <summary>
    /// Changes only the source volume; the saved musicVolume is left untouched.
    /// </summary>
    public static void SetBGMVolume( float vol )
    {
        AudioSource manager = GetBGMMgr();
        if ( manager != null ){
            manager.volume = vol;
        }
    }

    public static void BGMStop()
    {
        AudioSource manager = GetBGMMgr();
        if ( manager != null ){
            manager.Stop();
        }
    }

    /// <summary>
    /// Hashes the chapter name and asks GetChBGMID for its track; a chapter not in chapterInfo
    /// yields -1 and plays the None track.
    /// </summary>
    public static void BGMPlayForTheStage( string chName )
    {
        int bgmid = GetChBGMID( Utility.generateHash( chName ) );
        if ( bgmid < 0 ){
            BGMPlay( BGMSelector.BGMTrack.None );
        } else {
            BGMPlay( ( BGMSelector.BGMTrack )bgmid );
        }
    }

    /// <summary>
    /// A track index at or past the end of bgmSet pauses and clears the source. Otherwise the clip
    /// is swapped and restarted only when it differs, so asking again for the playing track lets it
    /// carry on without restarting.
    /// </summary>
    public static void BGMPlay( BGMSelector.BGMTrack track )
    {
        AudioSource manager = GetBGMMgr();
        int trackid = ( int )track;
        if ( bgmList.bgmSet.Length <= trackid ){
            manager.Pause();
            manager.clip = null;
            return;
        }
        if ( manager.clip != bgmList.bgmSet[ trackid ] ){
            manager.clip = bgmList.bgmSet[ trackid ];
            manager.Play();
        }
    }

    /// <summary>
    /// get Font manager
    /// </summary>
    public static FontManager GetFontMgr()
    {
        // Same name lookup and cache, using the object named FontManager.
        if ( fontManager == null ){
            GameObject obj = GameObject.Find( "FontManager" );
            if ( obj != null ){
                fontManager = obj.GetComponent<FontManager>();
            }
        }

        return fontManager;
    }

    /// <summary>
    /// check invisible the color
    /// </summary>
    public static bool checkInvisibleTheColor( Color color )
    {
        // A color counts as invisible when it equals the camera background, which
        // ApplyObjsByTheColor sets to the chosen color, or any color applied during the current
        // combo.
        return ( Camera.main.backgroundColor == color ) || 
               comboApplyColors.Contains( color );
    }

    public static CoreValues GetCoreValues()
    {
        // Same name lookup and cache, using the object named CoreValues; ApplyObjsByTheColor calls
        // this when the field is still empty.
        if ( coreValues == null ){
            GameObject obj = GameObject.Find( "CoreValues" );
            if ( obj != null ){
                coreValues = obj.GetComponent<CoreValues>();
            }
        }

        return coreValues;
    }

    public static void ClearComboColors()
    {
        comboApplyColors.Clear();
    }

    /// <summary>
    /// Duplicates are ignored, so each color appears at most once.
    /// </summary>
    public static void AddComboTheColor( Color color )
    {
        if ( !comboApplyColors.Contains( color ) ){
            comboApplyColors.Add( color );
        }
    }

    private static List<Color> GetComboColors()
    {
        return comboApplyColors;
    }

    public static bool CheckComboTheColor( Color color )
    {
        for ( int i = 0 ; i < comboApplyColors.Count ; ++i ){
            if ( color == comboApplyColors[ i ] ){
                return true;
            }
        }
        return false;
    }

    public static void PushDontDestroyObj( GameObject obj )
    {
        dontDestroyList.Add( obj );
    }

    /// <summary>
    /// Destroys every object pushed since the last release, then clears the list so none of them is
    /// destroyed a second time.
    /// </summary>
    public static void ReleaseDontDestroyObjs()
    {
        for ( int i = 0 ; i < dontDestroyList.Count ; ++i ){
            UnityEngine.Object.Destroy( dontDestroyList[ i ] );
        }
        dontDestroyList.Clear();
    }

    /// <summary>
    /// set the Player Object
    /// </summary>
    public static void SetPlayerObj( GameObject pc )
    {
        // Caches the Player3D component with the object, or clears it when pc is null, so the two
        // fields stay in step.
        player = pc;
        if ( player != null ){
            playerScr = player.GetComponent<Player3D>();
        } else {
            playerScr = null;
        }
    }

    /// <summary>
    /// get the Player Script ( assume Player3D )
    /// </summary>
    public static Player3D GetPlayerScr()
    {
        if ( playerScr == null ){
            return null;
        }
        return playerScr;
    }

    /// <summary>
    /// Has no effect until SetFaderObj has supplied a fader.
    /// </summary>
    public static void SetFadeSec( float sec )
    {
        if ( fader != null ){
            fader.SetFadeSec( sec );
        }
    }

    public static void SetFaderObj( SceneFadeInOut fd )
    {
        fader = fd;
    }

    /// <summary>
    /// get the Player Object
    /// </summary>
    public static GameObject GetPlayerObj()
    {
        if ( player == null ){
            return null;
        }
        return player;
    }

    /// <summary>
    /// Kills the player when Player3D reports it sandwiched. The IsDead test stops Dead from being
    /// called on a player who is already dead.
    /// </summary>
    public static void CheckSandwichedInBetween()
    {
        if ( player != null ) {
            if ( playerScr == null ){ return; }

            if ( !playerScr.IsDead() && playerScr.IsSandwichedInBetween() ){
                playerScr.Dead();
            }
        }                
    }

    /// <summary>
    /// Same pattern for overlaps; ignoreColor is passed through unchanged to
    /// Player3D.CheckOverlapObjs.
    /// </summary>
    public static void CheckOverlapPlayer( Color ignoreColor )
    {
        if ( player != null ) {
            if ( playerScr == null ){ return; }

            if ( !playerScr.IsDead() && playerScr.CheckOverlapObjs( ignoreColor ) ){
                playerScr.Dead();
            }
        }
    }

    public static bool GetStartCombo()
    {
        if ( player != null ) {
            if ( playerScr == null ){ return false; }

            return playerScr.GetStartCombo();
        }

        return false;
    }

    /// <summary>
    /// Walks from obj up through its parents and returns true as soon as any of them, obj included,
    /// has the tag; a null obj gives false.
    /// </summary>
    static bool FindTagAll( Transform obj, string tagName )
    {
        Transform tfobj = obj;
        while ( tfobj != null ) {
            if ( tfobj.CompareTag( tagName ) ) {
                return true;
            }
            tfobj = tfobj.parent;
        }

        return false;
    }


    /// <summary>
    /// get boundary of limit( boundary of whole map size )
    /// </summary>
    public static Bounds GetBoundOfMap()
    {
        return bndsOfMap;
    }

    /// <summary>
    /// copy all InactiveList for array
    /// </summary>
    public static void CopyInactiveListForArrayList( ArrayList arrList )
    {
        // Appends only the ColorSelector of each hidden entry; the saved layers are not copied.
        for ( int i = 0 ; i < inactiveList.Count ; ++i ){
            arrList.Add( inactiveList[ i ].colorSelector );
        }
    }

    /// <summary>
    /// add ColorObj
    /// </summary>
    public static void AddColorObj( ColorSelector obj )
    {
        if ( !colorObjs.Contains( obj ) ) {
            colorObjs.Add( obj );
        }
    }

    /// <summary>
    /// delete ColorObj
    /// </summary>
    public static void DeleteColorObj( ColorSelector obj )
    {
        // Removes the first match and breaks at once, so the foreach never continues over the list
        // after it has changed.
        foreach ( var col in colorObjs ) {
            if ( col == obj ) {
                colorObjs.Remove( col );
                break;
            }
        }
    }

    /// <summary>
    /// add InactiveObj
    /// </summary>
    public static void AddInactiveObj( sInactvObj obj )
    {
        // Skips the add when the selector is already listed, so the layer saved the first time is
        // kept even if a later call passes the InactiveObject layer.
        for ( int i = 0 ; i < inactiveList.Count ; ++i ) {
            if ( inactiveList[ i ].colorSelector == obj.colorSelector ){
                return;
            }
        }
        inactiveList.Add( obj );
    }

    /// <summary>
    /// delete InactiveObj
    /// </summary>
    public static void DeleteInactiveObj( sInactvObj obj )
    {
        // Matches by selector only; the layer held in obj plays no part in the match.
        for ( int i = 0 ; i < inactiveList.Count; ++i ) {
            sInactvObj inact = inactiveList[i];
            if ( inact.colorSelector == obj.colorSelector ) {
                obj.layer = inact.layer;
                inactiveList.Remove( inact );
                break;
            }
        }
    }

    /// <summary>
    /// delete InactiveObj
    /// ( inactive object is found by ColorSelector )
    /// </summary>
    public static void DeleteInactiveObj( ColorSelector cs )
    {
        for ( int i = 0 ; i < inactiveList.Count; ++i ) {
            sInactvObj inact = inactiveList[i];
            if ( inact.colorSelector == cs ) {
                inactiveList.Remove( inact );
                break;
            }
        }
    }

    /// <summary>
    /// Get InactiveObj
    /// ( inactive object is found by ColorSelector )
    /// </summary>
    public static int GetInactiveLayer( ColorSelector cs )
    {
        // Returns the saved layer, or 0 (Unity's Default layer) when the selector is not listed.
        for ( int i = 0 ; i < inactiveList.Count; ++i ) {
            sInactvObj inact = inactiveList[i];
            if ( inact.colorSelector == cs ) {
                return inact.layer;
            }
        }
        return 0;
    }

    /// <summary>
    /// is it player object?
    /// </summary>
    public static bool IsPlayer( GameObject obj )
    {
        if ( obj == null ){
            return false;
        }
        return obj.CompareTag( "Player" );
    }

    /// <summary>
    /// is it barrage collider object of player?
    /// </summary>
    public static bool IsBarrColliderOfPlayer( GameObject obj )
    {
        // False when obj or the cached Player3D is missing; otherwise compares obj with the
        // player's barrage collider object by reference.
        if ( ( obj == null ) || ( playerScr == null ) ){
            return false;
        }

        return playerScr.barrageCollObj == obj;
    }

    /// <summary>
    /// Puts shared state back for a fresh scene: time scale to 1, vibration off, default
    /// don't-destroy objects released, effects reset and the hidden list cleared. The player is
    /// detached from any parent, moved to -99999, -99999 and deactivated, and SetLevel turns it
    /// back on. GetEffectCash must already have been set, because its result is used without a null
    /// test.
    /// </summary>
    private static void ResetLevel()
    {        
        Time.timeScale = 1.0f;
        ControllerMgr.StopVibration();

        //========================================================================
        // release default DontDestroyObj
        //========================================================================
        if ( destroyList != null ){
            destroyList.ReleaseDestroyList();
            destroyList = null;
        }

        // seppuku
        if ( playerScr != null ) {
            player.transform.parent   = null;
            player.transform.position = new Vector3( -99999.0f, -99999.0f, 0.0f );
            playerScr.ClosePopupAll();
            player.SetActive( false );
        }

        GetEffectCash().ResetEffects();

        inactiveList.Clear();
    }

    public static int GetLevelIndex() { return levelIndex; }

    public static string GetLevelName() { return levelName; }

    public static void SetChapterName( string name ) {
        chapterName = name;
    }

    public static string GetChapterName() { return chapterName; }

    public static void SetStageName( string name ) {
        stageName = name;
    }

    public static void ResetStageName()
    {
        stageName = string.Empty;
    }

    public static string GetStageName() { return stageName; }

    /// <summary>
    /// Reads the fader directly, so SetFaderObj must have run first.
    /// </summary>
    public static bool IsFading() {
        return fader.IsFading();
    }

    public static bool IsSaving()
    {
        GameDB gdb = GetGameDB();
        if ( gdb == null ){
            return false;
        }
        return gdb.IsSaving();
    }

    /// <summary>
    /// load level with index
    /// </summary>
    public static void LoadLevel( int index ) {
        // Accepts the request only when no load is pending. The index goes to the fader's
        // EndingFading, and isLoading stays true until SetLevel runs.
        if ( !isLoading ){
            ControllerMgr.StopVibration();
            fader.EndingFading( index );
            isLoading = true;
        }
    }

    /// <summary>
    /// load level with index ( it loads before Fading out )
    /// </summary>
    public static void LoadLevelWithoutFading( int index ) {
        // Resets level state before loading; isLoading is not touched, so a pending faded load
        // still needs SetLevel.
        ResetLevel();

        levelIndex = index;
        SceneManager.LoadScene( index );
    }

    /// <summary>
    /// Ends a load: reactivates the player deactivated in ResetLevel and allows the next LoadLevel.
    /// </summary>
    public static void SetLevel()
    {
        if ( player != null ) {
            player.SetActive( true );
        }
        isLoading = false;
    }

    /// <summary>
    /// Saves only when the database exists and reports updateDeadCount; otherwise nothing is
    /// written.
    /// </summary>
    public static void UpdateDeadCount()
    {
        if ( gameDB == null || gameDB.savData == null ){
            return;
        }

        if ( !gameDB.updateDeadCount ) {
            return;
        }

        gameDB.save();
    }

    /// <summary>
    /// load level with name
    /// </summary>
    public static void LoadLevel( string name ) {
        if ( !isLoading ){
            ControllerMgr.StopVibration();
            fader.EndingFading( name );
            isLoading = true;
        }
    }

    /// <summary>
    /// load level with name ( it loads before Fading out )
    /// </summary>
    public static void LoadLevelWithoutFading( string name ) {
        ResetLevel();

        // -1 marks a load by name, so RestartLevel picks levelName.
        levelIndex = -1;
        levelName = name;
        SceneManager.LoadScene( name );
    }

    /// <summary>
    /// restart level
    /// </summary>
    public static void RestartLevel() {
        // Ignored while a load is pending. The index form of LoadLevelWithoutFading sets
        // levelIndex, and the name form resets it to -1, so a restart repeats whichever form
        // loaded the current scene.
        if ( isLoading ){
            return;
        }
        if ( levelIndex >= 0 ) {
            LoadLevel( levelIndex );
        } else {
            LoadLevel( levelName );
        }
    }

    /// <summary>
    /// set whatIsIgnore mask
    /// </summary>
    public static void SetWhatIsIgnore( LayerMask mask ) {
        whatIsIgnore = mask;
    }

    /// <summary>
    /// calculate the boundary of whole defined object
    /// </summary>
    public static void CalcBoundaryOfMap()
    {
        //========================================================================
        // get all objects ( SceneMgr.cs Boundary values )
        //========================================================================
        allObjects = UnityEngine.Object.FindObjectsOfType( typeof( Transform ) ) as Transform[];
        // first makes the box start from the first measured bounds, so the initial zero box does
        // not pull the origin into the map.
        bool first = true;
        bool hasBarrageShooter = false;
        // Only objects with a SpriteRenderer, or failing that a MeshCollider, are measured. An
        // object with a SpriteRenderer uses its Renderer bounds even if it also has a
        // MeshCollider.
        for ( int i = 0 ; i < allObjects.Length; ++i ) {
            Transform obj = allObjects[i];

            bool isMesh = false;

            if ( obj.GetComponent<SpriteRenderer>() == null ){
                if ( obj.GetComponent<MeshCollider>() == null ){
                    continue;
                } else {
                    isMesh = true;
                }
            }

            // This check runs before the layer filter, so a shooter on an ignored layer still adds
            // the vertical margin below.
            if ( !hasBarrageShooter ){
                if ( obj.GetComponent<BarrageShooter>() != null )
                    hasBarrageShooter = true;
            }

            // ignore defined LayerMask
            if ( ( whatIsIgnore & ( 1 << obj.gameObject.layer ) ) > 0 ){
                continue;
            }

            if ( first ) {
                if ( isMesh ){
                    bndsOfMap = obj.GetComponent<MeshCollider>().bounds;
                } else {
                    bndsOfMap = obj.GetComponent<Renderer>().bounds;
                }
                first = false;
            } else {
                if ( isMesh ){
                    bndsOfMap.Encapsulate( obj.GetComponent<MeshCollider>().bounds );
                } else {
                    bndsOfMap.Encapsulate( obj.GetComponent<Renderer>().bounds );
                }
            }
        }

        // Objects hidden by a color switch are measured from inactiveList as well. Only those
        // whose GetSprRend is not null count, and the layer test sees their current layer, which
        // is InactiveObject while they are hidden.
        for ( int i = 0 ; i < inactiveList.Count; i++ ) {
            sInactvObj obj = inactiveList[i];

            if ( obj.colorSelector.GetSprRend() == null ){
                continue;
            }

            // ignore defined LayerMask
            if ( ( whatIsIgnore & ( 1 << obj.colorSelector.gameObject.layer ) ) > 0 ){
                continue;
            }

            if ( first ) {
                bndsOfMap = obj.colorSelector.gameObject.GetComponent<Renderer>().bounds;
                first = false;
            } else {
                bndsOfMap.Encapsulate( obj.colorSelector.gameObject.GetComponent<Renderer>().bounds );
            }
        }

        // Adds headroom above the map when a barrage shooter exists. The margin box has zero width
        // and is camSizeY tall, centered half that height above the map center, so its top sits at
        // center.y + camSizeY. For example, orthographicSize 5 gives camSizeY 20, and the map then
        // reaches at least center.y + 20.
        if ( hasBarrageShooter ) {
            float camSizeY = Camera.main.orthographicSize*4.0f;
            Bounds bndsYmargin = new Bounds();
            bndsYmargin.center = new Vector3( bndsOfMap.center.x, bndsOfMap.center.y+camSizeY*0.5f, bndsOfMap.center.z );
            bndsYmargin.size   = new Vector3( bndsYmargin.size.x, camSizeY, 50.0f );
            bndsOfMap.Encapsulate( bndsYmargin );
        }

        // fix
        Vector3 bndsSize = bndsOfMap.size;
        // Shrinks width and height by 0.125 each when positive; a map 40 wide becomes 39.875.
        if ( bndsSize.x > 0.0f ) {
            bndsSize.x -= 0.125f;
        }
        if ( bndsSize.y > 0.0f ) {
            bndsSize.y -= 0.125f;
        }
        bndsOfMap.size = bndsSize;

        //========================================================================
        // create meshCollider obj ( CameraCtrl.cs limitation of monitor )
        //========================================================================
        GameObject camObj = GameObject.Find( "Main Camera" ); 
        // The object named Main Camera receives the final bounds, and it must carry a CameraCtrl
        // component.
        if ( camObj != null ){
            CameraCtrl camCtrl = camObj.GetComponent<CameraCtrl>();
            camCtrl.SetMapBnds( bndsOfMap );
        }

        // Side walls are stacked 80-unit strips. colNum is size.y / 80 rounded to the nearest
        // whole strip, plus one extra strip at each end. For a map 200 tall that is 2 (a remainder
        // of 40 is not over 40) plus 2, giving 4 strips; colPosY then starts at center.y + 120, so
        // the strips cover center.y - 160 to center.y + 160.
        float colLenY = 80.0f;
        int colNum    = (int)( bndsOfMap.size.y / colLenY );
        float modVal  = bndsOfMap.size.y - colLenY*( float )colNum;
        if ( modVal > colLenY*0.5f ){
            colNum++;
        }
        colNum += 2;
        float colPosY = bndsOfMap.center.y + colLenY*( float )colNum*0.5f - colLenY*0.5f;
        int layerNum = LayerMask.NameToLayer( "Background" );

        // Each pass builds one left and one right BoxCollider, 4 wide, on the Background layer.
        // Centered 2 outside the bounds, their inner faces sit exactly on min.x and max.x. Every
        // call creates a new set of strips.
        for ( int i = 0 ; i < colNum ; ++i ){
            GameObject lcolObj = new GameObject();
            BoxCollider lcolSc = lcolObj.AddComponent<BoxCollider>();
            lcolSc.size   = new Vector3( 4.0f, colLenY, 0.0f );
            lcolSc.transform.position = new Vector3( bndsOfMap.min.x - 2.0f, colPosY, 0.0f );
            lcolObj.layer = layerNum;

            GameObject rcolObj = new GameObject();
            BoxCollider rcolSc = rcolObj.AddComponent<BoxCollider>();
            rcolSc.size   = new Vector3( 4.0f, colLenY, 0.0f );
            rcolSc.transform.position = new Vector3( bndsOfMap.max.x + 2.0f, colPosY, 0.0f );
            rcolObj.layer = layerNum;

            colPosY -= colLenY;
        }
    }

    /// <summary>
    /// apply objects deppend on apply color
    /// </summary>
    public static void ApplyObjsByTheColor( Color applyColor )
    {
        // Iterates a snapshot of registered and hidden objects, because the add and delete calls
        // below change inactiveList during the loop. An object in both lists is processed twice,
        // and AddInactiveObj's duplicate check keeps a single entry for it.
        ArrayList tempList = new ArrayList( colorObjs );
        CopyInactiveListForArrayList( tempList );

        int inactvLayerNum = LayerMask.NameToLayer( "InactiveObject" );
        sInactvObj tmpSObj = new sInactvObj();

        LayerMask whatIsObjs = new LayerMask();
        if ( coreValues == null ){ GetCoreValues(); }
        if ( coreValues != null ){
            whatIsObjs = coreValues.whatIsObjs;
        }

        // When the player is parented to an object whose sprite has the chosen color, it is
        // detached first, since that object is about to be hidden.
        if ( player != null && player.transform.parent != null ){
            SpriteRenderer sprend = player.transform.parent.GetComponent<SpriteRenderer>();
            if ( sprend != null ) {
                if ( sprend.color == applyColor ){
                    player.transform.parent = null;
                }
            }
        }

        // During a combo, each applied color is remembered for checkInvisibleTheColor.
        if ( playerScr != null && playerScr.GetStartCombo() ){
            AddComboTheColor( applyColor );
        }

        for ( int i = 0; i < tempList.Count; ++i ) {
            ColorSelector colObj = (ColorSelector)tempList[i];

            // Only objects on a layer in coreValues.whatIsObjs are switched; with no CoreValues
            // found, the mask stays empty and nothing is switched.
            if ( ( whatIsObjs & ( 1 << colObj.gameObject.layer ) ) > 0 ) {
                // apply objects depend on chosen color
                SpriteRenderer sprRend = colObj.GetSprRend();
                // An object whose sprite color equals the chosen color is hidden. During a combo,
                // an object whose sprite renderer is already disabled stays hidden as well.
                bool isActive = ( sprRend.color == applyColor ) ? false : true;

                if ( ( isActive ) && ( playerScr != null ) && playerScr.GetStartCombo() ){
                    if ( !sprRend.enabled ){
                        isActive = false;
                    }
                }
                colObj.SetActiveForColor( isActive );

                int orgLayer      = colObj.gameObject.layer;
                tmpSObj.colorSelector = colObj;
                tmpSObj.layer     = orgLayer;
                // Restoring reads the saved layer before DeleteInactiveObj drops the entry; in the
                // other order GetInactiveLayer would find nothing and return 0. Hiding records
                // orgLayer, and if the object was already hidden the duplicate check keeps its
                // earliest saved layer.
                if ( isActive ) {
                    if ( orgLayer == inactvLayerNum ){
                        colObj.gameObject.layer = GetInactiveLayer( colObj );
                    }
                    DeleteInactiveObj( tmpSObj );
                } else {
                    colObj.gameObject.layer = inactvLayerNum;
                    AddInactiveObj( tmpSObj );
                }
            }
        }

        // The background takes the chosen color, and the button of that color is raised 15 above
        // orgColorBtnY while the rest return to it. With a baseline of -40, the chosen button sits
        // at -25.
        Camera.main.backgroundColor = applyColor;
        if ( colorBtns != null ){
            for ( int i = 0 ; i < colorBtns.Length ; ++i ){
                float btnY = orgColorBtnY + ( ( colorBtns[ i ].color == applyColor ) ? 15.0f : 0.0f );
                colorRTMs[ i ].anchoredPosition = new Vector2( colorRTMs[ i ].anchoredPosition.x, btnY );
            }
        }
    }

    public static void ExportCSVtoPak()
    {
        // Writes infoPak as BinaryFormatter data to info.bytes under the documents path from
        // Utility; FileMode.Create overwrites any earlier file.
        string newPath = Utility.pathForDocumentsFile( infoFileName + ".bytes" );

        System.IO.FileStream fs = new System.IO.FileStream( newPath, System.IO.FileMode.Create );
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize( fs, infoPak );
        fs.Flush();
        fs.Close();
    }

    public static void LoadPak()
    {
        // Reads the pack from the Resources asset named info as a TextAsset, with no fallback when
        // that asset is absent.
        TextAsset ta = Resources.Load( infoFileName ) as TextAsset;
        System.IO.MemoryStream stream = new System.IO.MemoryStream( ta.bytes );
        BinaryFormatter bf = new BinaryFormatter();
        infoPak = ( InfoPak )bf.Deserialize( stream );
        stream.Close();
    }

    /// <summary>
    /// Rebuilds all four tables from CSV and exports them. The chapter table loads before the stage
    /// table because each stage's chapterName comes from GetChapterName over chapterInfo. Each
    /// struct variable is reused across rows, and since the structs are value types, Add stores a
    /// separate copy per row. A non-numeric cell in a parsed column makes the Parse call throw and
    /// stops the rebuild before the export.
    /// </summary>
    public static void LoadDB()
    {
        //----------------------------------------------
        // Read as a table
        //----------------------------------------------
        List<List<string>> chLoaded = CSVLoader.ReadEx( "ch", true );

        ChapterInfo chInfo = new ChapterInfo();

        if ( infoPak.chapterInfo == null ){
            infoPak.chapterInfo = new List<ChapterInfo>();
        } else {
            infoPak.chapterInfo.Clear();
        }

        for ( int i = 0 ; i < chLoaded.Count ; ++i ){
            // Columns: 0 chapter ID, 1 name, 2 unlock stage name, 3 key coin ID, 4 BGM ID.
            chInfo.chapterID       = int.Parse( chLoaded[ i ][ 0 ].ToString() );
            chInfo.chapterName     = chLoaded[i][1].ToString();
            chInfo.chapterHashCode = Utility.generateHash( chInfo.chapterName );
            chInfo.unlockStageName  = chLoaded[i][2].ToString();
            chInfo.unlockCoinID     = short.Parse( chLoaded[ i ][ 3 ].ToString() );
            chInfo.BGMID            = int.Parse( chLoaded[ i ][ 4 ].ToString() );
            infoPak.chapterInfo.Add( chInfo );
        }

        //----------------------------------------------
        // Read as a table
        //----------------------------------------------
        List<List<string>> sgLoaded = CSVLoader.ReadEx( "sg", true );

        StageInfo sgInfo = new StageInfo();

        if ( infoPak.stageInfo == null ){
            infoPak.stageInfo = new List<StageInfo>();
        } else {
            infoPak.stageInfo.Clear();
        }

        for ( int i = 0 ; i < sgLoaded.Count ; ++i ){
            // Columns: 0 chapter ID, 1 stage name, 2 unlock stage name, 3 required coin count, 4
            // standard seconds, 5 title. A chapter ID missing from chapterInfo gives a null
            // chapterName.
            sgInfo.chapterID       = int.Parse( sgLoaded[ i ][ 0 ].ToString() );
            sgInfo.stageName       = sgLoaded[i][1].ToString();
            sgInfo.unlockStageName = sgLoaded[i][2].ToString();
            sgInfo.unlockItemNum   = int.Parse( sgLoaded[ i ][ 3 ].ToString() );
            sgInfo.standardSec     = float.Parse( sgLoaded[ i ][ 4 ].ToString() );
            sgInfo.chapterName     = GetChapterName( sgInfo.chapterID );
            sgInfo.stageHashCode   = Utility.generateHash( sgInfo.stageName );
            sgInfo.chapterHashCode = Utility.generateHash( sgInfo.chapterName );
            sgInfo.stageTitle      = sgLoaded[i][5].ToString();
            infoPak.stageInfo.Add( sgInfo );
        }

        //----------------------------------------------
        // Read as a table
        //----------------------------------------------
        List<List<string>> txLoaded = CSVLoader.ReadEx( "txt", true );

        TextInfo txInfo = new TextInfo();

        if ( infoPak.textInfo == null ){
            infoPak.textInfo = new List<TextInfo>();
        } else {
            infoPak.textInfo.Clear();
        }

        for ( int i = 0 ; i < txLoaded.Count ; ++i ){
            txInfo.textID = int.Parse( txLoaded[ i ][ 0 ].ToString() );
            txInfo.enText = txLoaded[i][1].ToString();
            txInfo.frText = txLoaded[i][2].ToString();
            txInfo.deText = txLoaded[i][3].ToString();
            txInfo.itText = txLoaded[i][4].ToString();
            txInfo.jpText = txLoaded[i][5].ToString();
            txInfo.esText = txLoaded[i][6].ToString();
            infoPak.textInfo.Add( txInfo );
        }

        //----------------------------------------------
        // Save language map
        // [ Unity standard value ]
        //  English              = 10,
        //  French               = 14,
        //  German               = 15,
        //  Italian              = 21,
        //  Japanese             = 22,
        //  Spanish              = 34,
        //----------------------------------------------
        LangMap lmap = new LangMap();

        if ( infoPak.langMap == null ){
            infoPak.langMap = new List<LangMap>();
        } else {
            infoPak.langMap.Clear();
        }

        // Each gameID is the GameLanguage ordinal, so English maps to 0 and Spanish to 5.
        lmap.gameID  = ( int )GameLanguage.English;
        lmap.unityID = ( int )SystemLanguage.English;
        infoPak.langMap.Add( lmap );

        lmap.gameID  = ( int )GameLanguage.French;
        lmap.unityID = ( int )SystemLanguage.French;
        infoPak.langMap.Add( lmap );

        lmap.gameID  = ( int )GameLanguage.German;
        lmap.unityID = ( int )SystemLanguage.German;
        infoPak.langMap.Add( lmap );

        lmap.gameID  = ( int )GameLanguage.Italian;
        lmap.unityID = ( int )SystemLanguage.Italian;
        infoPak.langMap.Add( lmap );

        lmap.gameID  = ( int )GameLanguage.Japanese;
        lmap.unityID = ( int )SystemLanguage.Japanese;
        infoPak.langMap.Add( lmap );

        lmap.gameID  = ( int )GameLanguage.Spanish;
        lmap.unityID = ( int )SystemLanguage.Spanish;
        infoPak.langMap.Add( lmap );

        //----------------------------------------------
        // Save and export Info data
        //----------------------------------------------
        ExportCSVtoPak();
    }

    /// <summary>
    /// regionID is a game language ID, not a Unity one.
    /// </summary>
    static string GetText( TextInfo info, int regionID )
    {
        GameLanguage lang = ( GameLanguage )regionID;
        switch ( lang ) {
            case GameLanguage.French:  return info.frText;
            case GameLanguage.German:  return info.deText;
            case GameLanguage.Italian: return info.itText;
            case GameLanguage.Japanese:return info.jpText;
            case GameLanguage.Spanish: return info.esText;
            default: return info.enText;
        }
    }

    /// <summary>
    /// Returns 0, which is English, when the Unity language has no entry.
    /// </summary>
    public static int GetGameLangID( int unityID )
    {
        for ( int i = 0 ; i < infoPak.langMap.Count; ++i ){
            if ( infoPak.langMap[i].unityID == unityID ){
                return infoPak.langMap[i].gameID;
            }
        }
        return 0;
    }

    /// <summary>
    /// A game ID with no entry falls back to SystemLanguage.English.
    /// </summary>
    public static int GetUnityLangID( int gameID )
    {
        for ( int i = 0; i < infoPak.langMap.Count; ++i ){
            if ( infoPak.langMap[i].gameID == gameID ){
                return infoPak.langMap[i].unityID;
            }
        }
        return ( int )SystemLanguage.English;
    }

    /// <summary>
    /// Reads the saved option directly and requires gameDB to be set. A negative value means follow
    /// the system language, as GetText(int) treats it.
    /// </summary>
    public static int GetGameLangID()
    {
        return gameDB.savData.options.language;
    }

    /// <summary>
    /// Returns text entry 0 read in the given Unity language.
    /// </summary>
    public static string GetLanguageName( int unityID )
    {
        return GetText( 0, unityID );
    }

    /// <summary>
    /// Finds the first entry with the ID, then converts the Unity language to a game one. An
    /// unknown ID gives an empty string, and an unmapped language gives the English text.
    /// </summary>
    public static string GetText( int id, int unityLangID )
    {
        if ( gameDB == null ){ return string.Empty; }

        int index = -1;
        for ( int i = 0 ; i < infoPak.textInfo.Count; ++i ){
            if ( infoPak.textInfo[ i ].textID == id ){
                index = i;
                break;
            }
        }
        if ( index < 0 ) {
            return string.Empty;
        }
        TextInfo info = infoPak.textInfo[index];
        int lang      = GetGameLangID( unityLangID );

        return GetText( info, lang );
    }

    public static string GetText( int id )
    {
        if ( gameDB == null ){ return string.Empty; }

        int index = -1;
        for ( int i = 0 ; i < infoPak.textInfo.Count; ++i ){
            if ( infoPak.textInfo[ i ].textID == id ){
                index = i;
                break;
            }
        }
        if ( index < 0 ) {
            return string.Empty;
        }
        TextInfo info = infoPak.textInfo[index];        
        // A negative saved language means follow the device: Application.systemLanguage is mapped
        // through langMap and lands on English when it has no entry.
        int lang   = gameDB.savData.options.language;
        if ( lang < 0 ){
            lang = GetGameLangID( ( int )Application.systemLanguage );
        }

        return GetText( info, lang );
    }

    /// <summary>
    /// Any saved stage score whose hash matches counts as cleared.
    /// </summary>
    public static bool IsClearStage( uint hashCodeOfStageName )
    {
        if ( gameDB == null ){
            return false;
        }

        for ( int i = 0 ; i < gameDB.savData.stageInfo.Count ; ++i ){
            GameDB.stageScore st = ( GameDB.stageScore )gameDB.savData.stageInfo[ i ];
            if ( hashCodeOfStageName == st.stageHashCode ){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A coin is held when a record with both this ID and this type exists; a negative ID is never
    /// held.
    /// </summary>
    public static bool IsKeepTheCoin( short coinID, short coinType )
    {
        if ( gameDB == null ){
            return false;
        }

        if ( coinID < 0 ){
            return false;
        }

        for ( int i = 0 ; i < gameDB.savData.coinData.Count ; ++i ){
            GameDB.coinData cd = ( GameDB.coinData )gameDB.savData.coinData[ i ];
            if ( ( cd.id == coinID ) && ( cd.type == coinType ) ){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts records of this type; CheckUnlockedStage compares the normal-type count against
    /// unlockItemNum.
    /// </summary>
    public static int GetCoinCntByType( short coinType )
    {
        if ( gameDB == null ){
            return 0;
        }
        int cnt = 0;
        for ( int i = 0 ; i < gameDB.savData.coinData.Count ; ++i ){
            GameDB.coinData cd = ( GameDB.coinData )gameDB.savData.coinData[ i ];
            if ( cd.type == coinType ) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Counts records of this type collected in one stage.
    /// </summary>
    public static int GetCoinCntByStage( uint stageHashCode, short coinType )
    {
        if ( gameDB == null ){
            return 0;
        }
        int cnt = 0;
        for ( int i = 0 ; i < gameDB.savData.coinData.Count ; ++i ){
            GameDB.coinData cd = ( GameDB.coinData )gameDB.savData.coinData[ i ];
            if ( cd.type != coinType ) {
                continue;
            }
            if ( cd.stageHashCode == stageHashCode ) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Returns the position in stageInfo, not the chapter ID, or -1 when the stage is not found.
    /// </summary>
    public static int GetStageID( uint hashCodeOfStageName )
    {
        for ( int i = 0 ; i < infoPak.stageInfo.Count ; ++i ) {
            if ( hashCodeOfStageName == infoPak.stageInfo[ i ].stageHashCode ){
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// An unknown hash returns a default StageInfo with null names and zero counts.
    /// </summary>
    public static StageInfo GetStageInfo( uint hashCodeOfStageName )
    {
        for ( int i = 0 ; i < infoPak.stageInfo.Count ; ++i ) {
            if ( hashCodeOfStageName == infoPak.stageInfo[ i ].stageHashCode ){
                return infoPak.stageInfo[ i ];
            }
        }

        return new StageInfo();
    }

    public static ChapterInfo GetChapterInfo( uint hashCodeOfChapterName )
    {
        for ( int i = 0 ; i < infoPak.chapterInfo.Count ; ++i ) {
            if ( hashCodeOfChapterName == infoPak.chapterInfo[ i ].chapterHashCode ){
                return infoPak.chapterInfo[ i ];
            }
        }

        return new ChapterInfo();
    }

    /// <summary>
    /// Null when the stage is unknown; GetChapterName below likewise returns null for an unknown
    /// ID.
    /// </summary>
    public static string StageName2ChapterName( uint hashCodeOfStageName )
    {
        for ( int i = 0 ; i < infoPak.stageInfo.Count ; ++i ) {
            if ( hashCodeOfStageName == infoPak.stageInfo[ i ].stageHashCode ){
                return infoPak.stageInfo[ i ].chapterName;
            }
        }

        return null;
    }

    public static string GetChapterName( int chapterID )
    {
        for ( int i = 0 ; i < infoPak.chapterInfo.Count ; ++i ) {
            if ( chapterID == infoPak.chapterInfo[ i ].chapterID ){
                return infoPak.chapterInfo[ i ].chapterName;
            }
        }
        return null;
    }

    /// <summary>
    /// True when the hash names a chapter in chapterInfo.
    /// </summary>
    public static bool IsStageSelectScene( uint hashCodeOfChapterName )
    {
        for ( int i = 0 ; i < infoPak.chapterInfo.Count ; ++i ) {
            if ( hashCodeOfChapterName == infoPak.chapterInfo[ i ].chapterHashCode ){
                return true;
            }
        }

        return false;
    }

    public static string GetSceneNameOfChapterMenu()
    {
        return "ChSelMenu";
    }

    public static bool IsChapterSelectScene()
    {
        return SceneManager.GetActiveScene().name == GetSceneNameOfChapterMenu();
    }

    public static bool IsMainMenuScene()
    {
        return SceneManager.GetActiveScene().name == "MainMenu";
    }

    public static bool IsAchievementsScene()
    {
        return SceneManager.GetActiveScene().name == "Achievements";
    }

    public static bool CheckUnlockedStage( uint hashCodeOfStageName )
    {
        if ( IsDebugMode() ){
            return true;
        }

        // An unknown hash arrives here as a default StageInfo with unlockItemNum 0 and no unlock
        // stage, and so it returns true.
        StageInfo stinfo = GetStageInfo( hashCodeOfStageName );

        // A stage is open once the hats held reach its unlockItemNum, and then when it names no
        // unlock stage or its named unlock stage is cleared.
        if ( GetCoinCntByType( GameDB.normalType ) < stinfo.unlockItemNum ){
            return false;
        }

        if ( ( stinfo.unlockStageName == null ) || ( stinfo.unlockStageName.Length <= 0 ) ){
            return true;
        }

        if ( ( !string.IsNullOrEmpty( stinfo.unlockStageName ) ) && IsClearStage( Utility.generateHash( stinfo.unlockStageName ) ) ){
            return true;
        }

        return false;
    }

    /// <summary>
    /// An unknown chapter stays locked; a known one opens only when both the stage condition and
    /// the coin condition hold.
    /// </summary>
    public static bool CheckUnlockedChapter( uint hashCodeOfChapterName )
    {
        if ( IsDebugMode() ){
            return true;
        }

        for ( int i = 0 ; i < infoPak.chapterInfo.Count ; ++i ) {
            if ( hashCodeOfChapterName == infoPak.chapterInfo[ i ].chapterHashCode ){
                bool isOpen = true;

                if ( !string.IsNullOrEmpty( infoPak.chapterInfo[ i ].unlockStageName ) ){
                    if ( !IsClearStage( Utility.generateHash( infoPak.chapterInfo[ i ].unlockStageName ) ) ){
                        isOpen = false;
                    }
                }

                // A negative unlockCoinID means no coin is needed; otherwise the chapter also
                // needs that key coin.
                if ( infoPak.chapterInfo[ i ].unlockCoinID >= 0 ){
                    if ( !IsKeepTheCoin( infoPak.chapterInfo[ i ].unlockCoinID, GameDB.keyType ) ){
                        isOpen = false;
                    }
                }

                return isOpen;
            }
        }

        return false;
    }

    public static int GetChBGMID( uint hashCodeOfChapterName )
    {
        for ( int i = 0 ; i < infoPak.chapterInfo.Count ; ++i ) {
            if ( hashCodeOfChapterName == infoPak.chapterInfo[ i ].chapterHashCode ){
                return infoPak.chapterInfo[ i ].BGMID;
            }
        }

        return -1;
    }

    /// <summary>
    /// Found by the name GameData and cached once found; until then, methods that read gameDB
    /// directly see null.
    /// </summary>
    public static GameDB GetGameDB()
    {
        if ( gameDB == null ) {
            GameObject obj = GameObject.Find( "GameData" );
            if ( obj != null ) {
                gameDB = obj.GetComponent<GameDB>();
            }
        }

        return gameDB;
    }

    public static void AddDeadCount()
    {
        if ( gameDB != null ){
            gameDB.AddDeadCount();
        }
    }

    /// <summary>
    /// Coroutine that takes a sprite from the effect cache at tf's position, rotation and scale,
    /// then each frame fades it by deltaTime × 2.8 and grows its scale by 1.25 times that amount.
    /// At 60 frames per second, alpha drops about 0.047 per frame, so a clone starting at full
    /// alpha lasts about 21 frames. The x scale grows away from zero in either sign, so a mirrored
    /// clone stays mirrored.
    /// </summary>
    public static IEnumerator CloneAnimation( Transform tf, Sprite cloneSprite )
    {
        EffectCash cash = SceneMgr.GetEffectCash();
        SpriteRenderer clone = null;
        if ( cash != null ){
            clone = cash.EnableSpriteCash( tf.position, tf.rotation, tf.localScale, cloneSprite );
        }

        while ( clone != null ){
            yield return new WaitForEndOfFrame();

            float val = Time.deltaTime * 2.8f;
            Color col = clone.color;
            col.a -= val;
            clone.color = col;

            val *= 1.25f;
            Vector3 scl = clone.transform.localScale;
            if ( scl.x > 0.0f ){
                scl.x += val;
            } else {
                scl.x -= val;
            }
            scl.y += val;
            scl.z += val;
            clone.transform.localScale = scl;

            // Stops once alpha has fallen below a tiny positive threshold.
            if ( col.a < 1.192093E-07f ){
                break;
            }
        }

        // Restores full alpha before hiding, so the renderer is opaque when it is next enabled.
        if ( clone != null ){
            Color col = clone.color;
            col.a = 1.0f;
            clone.color = col;
            clone.gameObject.SetActive( false );
        }
    }
}
