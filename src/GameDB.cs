/*
 * Loads, holds and writes the game's persistent state: a saveData of stage scores, collected
 * coins, unlocked achievements, options, last chapter and death count, plus a separate inputData
 * of keyboard bindings. Each lives in its own file under the documents path, written with
 * BinaryFormatter through a DES CryptoStream whose key and IV come from a fixed string. Awake
 * loads the save file and then the input file, creating and writing defaults when a file is
 * missing or cannot be read. save() writes at once, or only sets a reservation when deferredSaving
 * is on, and flush() on level load or destroy performs the reserved write.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using InControl;

//=============================================================================
/// <summary>
/// save/load Manager
/// </summary>
//=============================================================================
public class GameDB : MonoBehaviour
{
#region struct.
	public const short	normalType	= 0;
	public const short	keyType		= 1;

	/// <summary>
	/// ステージランキング情報
	/// </summary>
	[System.Serializable]
	public class stageScore
	{
		/// <summary>ステージ名のHASH値</summary>
		public uint		stageHashCode;		// ステージ名のハッシュ値.
		/// <summary>最速記録</summary>
		public float	minSec;
		/// <summary>プレイ済みかどうか</summary>
		public bool		isPlayed = false;

	}

	/// <summary>
	/// コインの情報
	/// </summary>
    [System.Serializable]
    public class coinData
    {
        /// <summary>ステージ名のハッシュ値</summary>
        public uint		stageHashCode;
		/// <summary>コイン固有のID</summary>
		public short	id = -1;
		/// <summary>コインの種別</summary>
		public short	type = -1;

    } // end class coinData


	/// <summary>
	/// 解除したアチーブメントの情報
	/// </summary>
    [System.Serializable]
    public class achievement
    {
		/// <summary>アチーブメント固有のID</summary>
		public short id = -1;
    }


	/// <summary>
	/// セーブデータ
	/// </summary>
	[System.Serializable]
	public class saveData
	{
		/// <summary>
		/// Untyped lists: stageInfo holds stageScore, coinData holds coinData and achievements
		/// holds achievement objects, and readers cast each element to that type.
		/// </summary>
		public ArrayList	stageInfo;
		public ArrayList	coinData;
		public ArrayList	achievements;

        public optionData	options;

		/// <summary>直近プレイ時のチャプター(ハッシュ値型)</summary>
        public uint	recentlyChHashCode;
		/// <summary>死亡回数</summary>
        public uint deadCount;
	}


	/// <summary>
	/// 設定情報
	/// </summary>
	[System.Serializable]
	public class optionData
	{
		/// <summary>カラーID</summary>
        public int colorSetID;
		/// <summary>音量</summary>
        public float musicVolume = 1.0f;
		/// <summary>SE音量</summary>
        public float sfxVolume = 1.0f;
		/// <summary>言語ID</summary>
		public int language = -1;
		/// <summary>解像度</summary>
        public int resolution = -1;
		/// <summary>フルスクリーンフラグ</summary>
        public bool fullScreen = true;
		/// <summary>振動フラグ</summary>
        public bool vibration = true;
		/// <summary>垂直同期ON/OFFフラグ</summary>
		public int vsync = 1;
		/// <summary>チェックビットの為の値</summary>
        public int param;

		/// <summary>ランキングの取得可否 ON/OFFフラグ</summary>
		public bool enableLeaderboards = true;


		public optionData() {
		}

		// コピーコンストラクタ.
		public optionData( optionData value ) {
			// Copies all ten fields into the new instance.
			this.musicVolume	= value.musicVolume;
			this.sfxVolume		= value.sfxVolume;
			this.language		= value.language;
			this.resolution		= value.resolution;
			this.fullScreen		= value.fullScreen;
			this.vibration		= value.vibration;
			this.vsync			= value.vsync;
			this.param			= value.param;
			this.enableLeaderboards	= value.enableLeaderboards;

			this.colorSetID		= value.colorSetID;
		}
	}

		//-------------------------------------------------------------------------
		/// <summary>
		///  キーボード用入力情報
		/// </summary>
		//-------------------------------------------------------------------------
		[System.Serializable]
		public class inputData
		{
			/// <summary>上移動</summary>
			public	Key		up		= Key.W;
			/// <summary>下移動</summary>
			public	Key		down	= Key.S;
			/// <summary>左移動</summary>
			public	Key		left	= Key.A;
			/// <summary>右移動</summary>
			public	Key		right	= Key.D;
			/// <summary>上方向の押しっぱなし</summary>
			public	Key		axisUp		= Key.UpArrow;
			/// <summary>下方向の押しっぱなし</summary>
			public	Key		axisDown	= Key.DownArrow;
			/// <summary>左方向の押しっぱなし</summary>
			public	Key		axisLeft	= Key.LeftArrow;
			/// <summary>右方向の押しっぱなし</summary>
			public	Key		axisRight	= Key.RightArrow;
			/// <summary>赤色変更</summary>
			public	Key		color1	= Key.Z;
			/// <summary>黄色変更</summary>
			public	Key		color2	= Key.X;
			/// <summary>青色変更</summary>
			public	Key		color3	= Key.C;
			/// <summary>カラーコンボ</summary>
			public	Key		combo	= Key.E;
			/// <summary>リトライ</summary>
			public	Key		back	= Key.R;
			/// <summary>開始・ポーズ</summary>
			public	Key		start = Key.Escape;
			/// <summary>ジャンプ</summary>
			public	Key		jump = Key.UpArrow;


			public inputData() {
			}

			//-------------------------------------------------------------------------
			//		Copy constructor.
			//-------------------------------------------------------------------------
			public inputData( inputData val ) {
				// Copies all fifteen bindings.
				this.up			= val.up;
				this.down		= val.down;
				this.left		= val.left;
				this.right		= val.right;

				this.axisUp		= val.axisUp;
				this.axisDown	= val.axisDown;
				this.axisLeft	= val.axisLeft;
				this.axisRight	= val.axisRight;

				this.color1		= val.color1;
				this.color2		= val.color2;
				this.color3		= val.color3;

				this.combo		= val.combo;
				this.back		= val.back;
				this.start		= val.start;
				this.jump		= val.jump;
			}
		}
#endregion

	/// <summary>入力設定データ</summary>
	private inputData	inputSet = null;

	public GameDB.inputData GetDefaultInputData() {
		inputData result = new inputData();

		// French and German layouts move keys to the same physical places: up Z and left Q on
		// AZERTY, first colour Y on QWERTZ. Every branch binds jump to Space, replacing the field
		// default, and leaves the four axis keys at their arrow defaults.
		if( Application.systemLanguage == SystemLanguage.French ) {
			result.up		= Key.Z;
			result.down		= Key.S;
			result.left		= Key.Q;
			result.right	= Key.D;
			result.color1	= Key.W;
			result.color2	= Key.X;
			result.color3	= Key.C;
			result.combo	= Key.E;
			result.back		= Key.R;
			result.start	= Key.Escape;
			result.jump		= Key.Space;
		}
		else if( Application.systemLanguage == SystemLanguage.German ) {
			result.up		= Key.W;
			result.down		= Key.S;
			result.left		= Key.A;
			result.right	= Key.D;
			result.color1	= Key.Y;
			result.color2	= Key.X;
			result.color3	= Key.C;
			result.combo	= Key.E;
			result.back		= Key.R;
			result.start	= Key.Escape;
			result.jump		= Key.Space;
		}
		else {
			result.up		= Key.W;
			result.down		= Key.S;
			result.left		= Key.A;
			result.right	= Key.D;
			result.color1	= Key.Z;
			result.color2	= Key.X;
			result.color3	= Key.C;
			result.combo	= Key.E;
			result.back		= Key.R;
			result.start	= Key.Escape;
			result.jump		= Key.Space;
		}

		return result;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Set input data.
	/// </summary>
	//-------------------------------------------------------------------------
	public void SetInputData( inputData data ) {
		// Stores the caller's object itself, so later edits to it change the active bindings;
		// nothing is written until saveInput or saveInputInfo.
		inputSet = data;
	}


	//-------------------------------------------------------------------------
	/// <summary>
	/// Get input data.
	/// </summary>
	//-------------------------------------------------------------------------
	public GameDB.inputData GetInputData() {
		// Falls back lazily to the language defaults if no bindings were set or loaded.
		if( inputSet == null ) {
			inputSet = this.GetDefaultInputData();
		}
		return inputSet;
	}


	public string saveFileName = "game.sav";
    public string inputName = "game.imp";
    public saveData savData;
    public GameObject nowLoading;
    public GameObject nowSaving;

    public AchievementPopup achievePopup = null;

    /// <summary>
    /// Set by AddDeadCount and cleared after each completed write by saveGameData.
    /// </summary>
    public bool updateDeadCount = false;
    /// <summary>
    /// When true, save() only records a reservation and the write happens at the next flush.
    /// </summary>
    public bool deferredSaving  = false;
    bool        saveReservation = false;
    int defaultLayer;
    int colliderDefaultLayer;
    /// <summary>
    /// Eight ASCII characters give the eight bytes used as both the DES key and the IV.
    /// </summary>
    string saveKey = "78153925";
    string inputKey = "24873980";
    /// <summary>
    /// Written into options.param by initGameData.
    /// </summary>
    int fileCheckCode = 779943936;

    void Awake() {
		// Layer indices are looked up once; NameToLayer returns -1 for a layer name not defined in
		// the project.
		defaultLayer		 = LayerMask.NameToLayer( "Default" );
		colliderDefaultLayer = LayerMask.NameToLayer( "ColliderDefault" );
        
		SceneMgr.LoadPak();
        loadGameData();
		loadInputInfo();
	}

	public int GetDefaultLayer() {
		return defaultLayer;
	}

	public int GetColliderDefaultLayer() {
		return colliderDefaultLayer;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Add dead count.
	/// </summary>
	//-------------------------------------------------------------------------
	public void AddDeadCount() {
		// Ignored when no save data exists; the count is only persisted by a later save.
		if( savData != null ) {
       		savData.deadCount++;
        	updateDeadCount = true;
		}
	}

    /*
    アチーブメントの表示はAchievementPopupが行います
    サウンドが鳴ったり、実績アイコンの表示を勝手にします
    */
    public bool setAchievement( short id )
    {
        // Returns false and records nothing when there is no data, when Steam is not initialized,
        // or when the id is already unlocked; a new unlock is added to memory only and needs a
        // later save to persist.
        if (savData == null || savData.achievements == null)
        {
            return false;
        }
        if (SteamManager.Initialized == false)
        {
            return false;
        }
        for( int i = 0; i < savData.achievements.Count; ++i )
        {
            achievement tempAchieve = (achievement)savData.achievements[i];
            if( tempAchieve.id == id )
            {
                return false;
            }
        }

        achievement addAchieve = new achievement();
        addAchieve.id = id;
        savData.achievements.Add( addAchieve );

        // 各項目の獲得演出.
        if ( achievePopup != null ) {
			achievePopup.PushAchievement(id);
        }

        return true;
    }

    public bool checkAchievement(short id)
    {
        // Unlike setAchievement, this check does not require Steam.
        if (savData == null || savData.achievements == null)
        {
            return false;
        }

        for (int i = 0; i < savData.achievements.Count; ++i)
        {
            achievement tempAchieve = (achievement)savData.achievements[i];
            if (tempAchieve.id == id)
            {
                return true;
            }
        }
        return false;
    }
  
	/// <summary>
	///ゲームのオプション情報を現在の画面に反映させる</summary>
    public bool checkOptions( bool saveOptions )
    {
        if( savData == null || savData.options == null )
        {
            return false;
        }

		bool result = false;

		// A stored index outside Screen.resolutions is treated as invalid from the start.
		bool isErrorCurrentScreenSetting = ( savData.options.resolution < 0 || savData.options.resolution >= Screen.resolutions.Length );
		if( isErrorCurrentScreenSetting == false ) {
			int currentScreenNum = savData.options.resolution;
			// When the stored entry differs from the running mode, the entry with the highest
			// refresh rate at the current width and height must be the stored one. Example: with
			// 1280x720@60, 1280x720@144 and 1920x1080@60, index 2 stored and the screen at
			// 1280x720, the best match is 1, so the setting is reset to 1.
			if( Screen.width != Screen.resolutions[ currentScreenNum ].width || Screen.height != Screen.resolutions[ currentScreenNum ].height || Screen.currentResolution.refreshRate != Screen.resolutions[ currentScreenNum ].refreshRate ) {
				bool isMatchResolution	= false;
				int	maxRefreshRate		= 0;
				int	maxRefreshRateNum	= 0;

				// ゲーム用に登録した解像度順になっていることを前提に探査.
	            for( int i = 0; i < Screen.resolutions.Length; ++i )
	            {
	                if( Screen.width == Screen.resolutions[ i ].width && Screen.height == Screen.resolutions[ i ].height ) {
						// Using <= makes a later entry win ties on refresh rate.
						if( maxRefreshRate <= Screen.resolutions[ i ].refreshRate ) {
							maxRefreshRateNum = i;
							maxRefreshRate = Screen.resolutions[ i ].refreshRate;
							isMatchResolution = true;
						}
					}
				}

				// 登録対象となる番号なのか判定.
				if( !isMatchResolution || maxRefreshRateNum != currentScreenNum ) {
					isErrorCurrentScreenSetting = true;
				}
			}
		}

		// セーブデータで参照する解像度が該当しないなら初期カレント値設定.
		if( isErrorCurrentScreenSetting ) {
            // Index 0 remains when no entry matches the current width and height.
            savData.options.resolution	= 0;
			int maxRefreshRate			= 0;

            for( int i = 0; i < Screen.resolutions.Length; ++i )
            {
                if( Screen.width == Screen.resolutions[ i ].width && Screen.height == Screen.resolutions[ i ].height ) {
					if( maxRefreshRate <= Screen.resolutions[ i ].refreshRate ) {
						savData.options.resolution = i;
						maxRefreshRate = Screen.resolutions[ i ].refreshRate;
					}
				}
            }

			result = true;
        }

        // The saved flag always follows the actual window mode.
        if( savData.options.fullScreen != Screen.fullScreen )
        {
            savData.options.fullScreen = Screen.fullScreen;
			result = true;
		}

        if( result == true && saveOptions == true )
        {
            // flush right after save forces the write even when deferredSaving turned save into a
            // reservation.
            save();
            flush();
        }

		return result;
	}

	/// <summary>
	///Initalize options.
	/// </summary>
    public static optionData resetOptions()
    {
		// Chooses the first resolution that matches the current size and refresh rate exactly, or
		// 0; fields not set here keep the optionData defaults, such as full volumes and vsync 1.
		optionData result = new optionData();

		// 解像度設定確認.
        result.resolution = 0;
        for( int i = 0; i < Screen.resolutions.Length; ++i )
        {
            if( Screen.width == Screen.resolutions[ i ].width && Screen.height == Screen.resolutions[ i ].height ) {
				if( Screen.currentResolution.refreshRate == Screen.resolutions[ i ].refreshRate ) {
					result.resolution = i;
					break;
				}
			}
        }

		// Full screen ON/OFF.
        result.fullScreen = Screen.fullScreen;

		// Language check(chose machine-language).
        result.language = SceneMgr.GetGameLangID( (int)Application.systemLanguage );

		// Default vibration mode is ON.
        result.vibration = true;

		return result;
	}


	//-------------------------------------------------------------------------
	/// <summary>
	///Initialize key config.
	/// </summary>
	//-------------------------------------------------------------------------
	public void resetKeyboard( out inputData data ) {
		// Does not touch the active bindings.
		data = this.GetDefaultInputData();
	}

    public void initGameData(bool resetMode)
    {
        if (savData == null)
        {
            savData = new saveData();
        }

        // resetMode true keeps the existing options; false replaces them with values from
        // resetOptions.
        if (resetMode == false)
        {
            savData.options = resetOptions();
        }
        savData.options.param = fileCheckCode;

        if (savData.stageInfo == null)
        {
            savData.stageInfo = new ArrayList();
        }

        if (savData.coinData == null)
        {
            savData.coinData = new ArrayList();
        }

        // Achievements are created only when missing and otherwise kept, so a reset wipes stage
        // scores, coins and the recent chapter but keeps achievements, options and the death
        // count.
        if (savData.achievements == null)
        {
            savData.achievements = new ArrayList();
            savData.achievements.Clear();
        }

        savData.stageInfo.Clear();
        savData.coinData.Clear();

        savData.recentlyChHashCode = 0;
    }

    //after the level(stage) is loaded
    void OnLevelWasLoaded(int level)
    {
        // A reserved save is written first, then every collider on the Default layer is moved to
        // the ColliderDefault layer before SceneMgr.SetLevel runs.
        flush(false);
        Collider[] colliderMoveObjs = FindObjectsOfType(typeof(Collider)) as Collider[];

        for (int i = 0; i < colliderMoveObjs.Length; ++i)
        {
            if (colliderMoveObjs[i].gameObject.layer == defaultLayer)
            {
                colliderMoveObjs[i].gameObject.layer = colliderDefaultLayer;
            }
        }

        SceneMgr.SetLevel();
    }

    public bool isInit()
    {
        // True only once at least one stage score is stored; checkPlaying applies the same test.
        if (savData == null)
        {
            return false;
        }
        if (savData.stageInfo == null)
        {
            return false;
        }
        if (savData.stageInfo.Count <= 0)
        {
            return false;
        }

        return true;
    }

    public void resetGameData()
    {
        // save() honours deferredSaving, so the reset may reach disk only at the next flush.
        initGameData(true);
        save();
    }
    

    public bool checkPlaying()
    {
        if (savData == null)
        {
            return false;
        }
        if (savData.stageInfo == null)
        {
            return false;
        }
        if (savData.stageInfo.Count <= 0)
        {
            return false;
        }
        return true;
    }

    bool saveGameData()
    {
        // An active nowSaving object marks a write in progress, and a second call returns true
        // without writing; without that object there is no such guard.
        if (nowSaving != null)
        {
            if (nowSaving.activeSelf == true)
            {
                return true;
            }
            nowSaving.SetActive(true);
        }
		string targetPath = Utility.pathForDocumentsFile( saveFileName );

		// FileMode.Create truncates any existing file before the encrypted data is written.
		FileStream fs = new FileStream(targetPath, FileMode.Create);
        SymmetricAlgorithm sa = new DESCryptoServiceProvider();
        sa.Key = System.Text.Encoding.ASCII.GetBytes(saveKey);
        sa.IV  = System.Text.Encoding.ASCII.GetBytes(saveKey);

        ICryptoTransform ict = sa.CreateEncryptor();
        CryptoStream cs = new CryptoStream(fs, ict, CryptoStreamMode.Write);
        BinaryFormatter bf = new BinaryFormatter();
        try
        {
            // A serialization error is swallowed, and the stream is still finished and closed.
            bf.Serialize(cs, savData);
        }
        catch
        {
        }
        // FlushFinalBlock writes the last padded DES block before the underlying FileStream is
        // flushed and closed.
        cs.FlushFinalBlock();
        fs.Flush();
        cs.Close();
        fs.Close();

        ResetSystem();

        if (nowSaving != null)
        {
            nowSaving.SetActive(false);
        }
        updateDeadCount = false;
        return true;
    }

    bool loadGameData()
    {
		string targetPath = Utility.pathForDocumentsFile( saveFileName );

		// A missing file falls through to writing fresh defaults at the end.
		if (File.Exists(targetPath)) {
            if (nowLoading != null)
            {
				// nowLoading plays the same busy role as nowSaving does for writes.
				if (nowLoading.activeSelf)
				{
					return true;
				}
                nowLoading.SetActive(true);
            }
            initGameData(true);
			FileStream fs = new FileStream(targetPath, System.IO.FileMode.Open);
            SymmetricAlgorithm sa = new DESCryptoServiceProvider();
            sa.Key = System.Text.Encoding.ASCII.GetBytes(saveKey);
            sa.IV = System.Text.Encoding.ASCII.GetBytes(saveKey);

            ICryptoTransform ict = sa.CreateDecryptor();
            CryptoStream     cs = new CryptoStream(fs, ict, CryptoStreamMode.Read);
            BinaryFormatter bf = new BinaryFormatter();
            bool resetWork = false;

            try
            {
                // Deserialization replaces savData entirely, including the lists set up by
                // initGameData just before.
                savData = (saveData)bf.Deserialize(cs);
            }
            catch
            {
                resetWork = true;
            }
            cs.Close();
            fs.Close();

            // A file that cannot be read with this key or type is replaced by fresh default data
            // written at once.
            if (resetWork == true)
            {
                savData = null;
                initGameData(false);
                saveGameData();
            }

            // Reconciles the stored resolution and full-screen flag with the running screen,
            // saving if they changed, then applies the stored vsync count.
            checkOptions(true);
            if (savData.options.vsync != QualitySettings.vSyncCount)
            {
                QualitySettings.vSyncCount = savData.options.vsync;
            }

            ResetSystem();
            if (nowLoading != null)
            {
                nowLoading.SetActive(false);
            }
            return true;
        }

        initGameData(false);

        saveGameData();
        
        return true;
    }

    void ResetSystem()
    {
        // Only the colour set and music volume are pushed here.
        CoreValues.SetColorSetID(savData.options.colorSetID);
        SceneMgr.SetBGMVolume(savData.options.musicVolume);
    }

    public bool loadInputInfo()
    {
		string targetPath = Utility.pathForDocumentsFile( inputName );
		// Same scheme as the save file but with inputKey; an unreadable or missing file is
		// replaced by the language defaults and rewritten, and true is returned in every case.
		if (File.Exists(targetPath)) {
			FileStream fs = new FileStream(targetPath, System.IO.FileMode.Open);
            SymmetricAlgorithm sa = new DESCryptoServiceProvider();
            sa.Key = System.Text.Encoding.ASCII.GetBytes(inputKey);
            sa.IV = System.Text.Encoding.ASCII.GetBytes(inputKey);

            ICryptoTransform ict = sa.CreateDecryptor();
            CryptoStream cs = new CryptoStream(fs, ict, CryptoStreamMode.Read);
            BinaryFormatter bf = new BinaryFormatter();
            bool resetWork = false;

            try
            {
                inputSet = (inputData)bf.Deserialize(cs);
            }
            catch
            {
                resetWork = true;
            }
            cs.Close();
            fs.Close();

            if (resetWork == true)
            {
                inputSet = this.GetDefaultInputData();
                saveInputInfo();
            }

            return true;
        }

        inputSet = this.GetDefaultInputData();
        saveInputInfo();
        return true;
    }

    public bool saveInputInfo()
    {
		string targetPath = Utility.pathForDocumentsFile( inputName );
		// Writes the in-memory bindings with the same finish-and-close order as saveGameData.
		FileStream fs = new FileStream(targetPath, FileMode.Create);
        SymmetricAlgorithm sa = new DESCryptoServiceProvider();
        sa.Key = System.Text.Encoding.ASCII.GetBytes(inputKey);
        sa.IV  = System.Text.Encoding.ASCII.GetBytes(inputKey);

        ICryptoTransform ict = sa.CreateEncryptor();
        CryptoStream cs = new CryptoStream(fs, ict, CryptoStreamMode.Write);
        BinaryFormatter bf = new BinaryFormatter();
        try
        {
            bf.Serialize(cs, inputSet);
        }
        catch
        {
        }
        cs.FlushFinalBlock();
        fs.Flush();
        cs.Close();
        fs.Close();

        return true;
    }

    public stageScore getStageScore(string stageName)
    {
		// Stages are matched only by the hash of their name, so two names with equal hashes share
		// one entry; the stored object is returned, and changes to it alter the save data.
		uint hash = Utility.generateHash(stageName);
		for (int i = 0; i < savData.stageInfo.Count; ++i) 
		{
			stageScore tempScore = (stageScore) savData.stageInfo [i];
			if (tempScore.stageHashCode == hash) {
				return tempScore;
			}
		}

        return null;
    }

    public void setStageScore(stageScore newScore)
    {
        bool foundStage = false;
        // Replaces the first entry with the same hash or appends, keeping at most one entry per
        // hash when scores go through here.
        for (int i = 0; i < savData.stageInfo.Count; ++i)
        {
            stageScore tempScore = (stageScore)savData.stageInfo[i];
            if (tempScore.stageHashCode == newScore.stageHashCode)
            {
                savData.stageInfo[i] = newScore;
                foundStage = true;
                break;
            }
        }

        if (foundStage == false)
        {
            savData.stageInfo.Add(newScore);
        }
    }

    public uint GetRecentlyPlayedChHashCode() {
        // 0 after initGameData until a chapter is recorded.
        return savData.recentlyChHashCode;
    }

    public void SetRecentlyPlayedChapter(string chName) {
        // A null or empty name leaves the previous chapter in place.
        if (String.IsNullOrEmpty(chName) == false) {
			savData.recentlyChHashCode = Utility.generateHash( chName );
        }
    }

    public void save() {
        // [Vibration] Stop.
		ControllerMgr.StopVibration();

		// The chapter is recorded before either path so that both the immediate and the reserved
		// write include it.
		SetRecentlyPlayedChapter( SceneMgr.GetChapterName() );
        if (deferredSaving) {
        	saveReservation = true;
        }
        else {
        	saveGameData();
        }
    }

    public bool IsSaving()
    {
        return false;
    }

    public void flush( bool force = false ) {
        // Does nothing unless a reservation is pending under deferredSaving; immediate saves never
        // leave one.
        if( deferredSaving && saveReservation ) {
            // [Vibration] Stop.
			ControllerMgr.StopVibration();

            saveGameData();
            saveReservation = false;
        }
    }

    void OnDestroy() {
		// Writes any reserved save before this object goes away.
		flush( true );
    }


	//-------------------------------------------------------------------------
	/// <summary>
	///セーブ要求.
	/// </summary>
	//-------------------------------------------------------------------------
	public void saveInput() {
        // [Vibration] Stop.
		ControllerMgr.StopVibration();
		// Input bindings are always written at once, whatever deferredSaving says.
		saveInputInfo();
	}

    public int GetClearStageCnt(uint hashCodeOfChapterName)
    {
        int clearCnt = 0;
        if (savData != null) {
            for (int i = 0; i < savData.stageInfo.Count; ++i) {
                GameDB.stageScore tempScore = (GameDB.stageScore) savData.stageInfo [i];
                // Every stored stage score counts, whatever its isPlayed or minSec value, when
                // SceneMgr maps its hash to the given chapter.
                if (SceneMgr.GetStageInfo (tempScore.stageHashCode).chapterHashCode == hashCodeOfChapterName) {
                    clearCnt++;
                }
            }
        }

        return clearCnt;
    }

    public bool checkCoin(short coinID, short type) {
        // Negative ids and missing save data are both reported as already collected.
        if (coinID < 0) {
            return true;
        }
        if (savData == null) {
            return true;
        }
        // Matches id and type only, not stageHashCode, so a coin with the same id and type in
        // another stage counts as collected too.
        for (int i = 0; i < savData.coinData.Count; ++i) {
            GameDB.coinData tempData = (GameDB.coinData)savData.coinData[i];
            if (tempData.id == coinID && tempData.type == type) {
                return true;
            }
        }

        return false;
    }

    public int getCoinCnt(short type) {
        if (savData == null) {
            return 0;
        }

        int cnt = 0;
        for (int i = 0; i < savData.coinData.Count; ++i) {
            GameDB.coinData tempData = (GameDB.coinData)savData.coinData[i];
            if (tempData.type == type) {
                ++cnt;
            }
        }

        return cnt;
    }

    public void AddItem(GameDB.coinData coin)
	{
        if (savData == null) {
            return;
        }

		bool isCollected = this.checkCoin(coin.id, coin.type);

		// Duplicates and negative ids are never stored, since checkCoin reports them collected.
		if (!isCollected) {
			savData.coinData.Add( coin );
		}
    }

    public void StartCloneAnimation(Transform tf, Sprite cloneSprite) {
        // The coroutine runs on this component, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine( SceneMgr.CloneAnimation( tf, cloneSprite ) );
    }

} // end class GameDB
