/*
 * Animates an end-of-level tally. Each digit is a renderer with its own material showing one tenth
 * of a number texture, and the vertical offset (digit/10) picks the digit. Start derives gold,
 * silver and bronze benchmarks from the goals, writes them, and sets where each player counter
 * starts and which offsets it must reach. Update steps the coin and flip counters on a 0.1 s timer
 * and the time counter about every other frame, and rolloutRanks lights circles and badges as the
 * rebuilt tickers cross benchmarks. When all counters land or Select skips, the rank is stored,
 * menu buttons are enabled and the component removes itself.
 */
using UnityEngine;
///Sets all level-related scores onto the scoreboard


public class Scoreboard : MonoBehaviour
{
	public bool scoresCounted { get{ return mScoresCounted; } }
	/// <summary>
	/// ScoreboardMap polls this to jump its icon to the end of its path when the tally is skipped.
	/// </summary>
	public bool skipped { get{ return mSkipped; } }
	private bool mScoresCounted = false;
	private bool mSkipped = false;

	//PUBLIC VARIABLES====================
	//audio
	public AudioSource counterSource; //loops counting sound whilst source is playing
	public AudioSource ranksSource; //sound played when ranking up
	private AudioClip counterLoopSound;
	private AudioClip rankSound;

	/// <summary>
	/// Arrays of variants: the transition methods pick one at random with Random.Range over the
	/// whole length, so each needs at least one clip.
	/// </summary>
	private AudioClip[] pageUpStartSound;
	private AudioClip[] pageDownEndSound;
	private AudioClip pageMiddleLoopSound;

	private AudioSource audio_OneShot; //plays transition-in and -out sounds
	private AudioSource audio_Loop;    //plays middle loop sound

	//textures
	public Texture numberTexture;
	/// <summary>
	/// Awake puts this texture on the middle time digit only (tens of seconds), and the count-down
	/// rolls that digit back to offset 0.5 when a minute borrows.
	/// </summary>
	public Texture tensOfSecondsTexture;

	//game objects
	public Renderer[] badgeRenderers = new Renderer[3];

	public Renderer[] levelNumberRenderers = new Renderer[2];

	/// <summary>
	/// Digit arrays run most significant first: time arrays are minutes, tens of seconds, seconds;
	/// two-element arrays are tens then ones.
	/// </summary>
	public Renderer[] playerScoreTimeRenderers = new Renderer[3];
	public Renderer[] playerScoreCoinRenderers = new Renderer[2];
	public Renderer[] playerScoreFlipRenderers = new Renderer[2];

	public Renderer[] goldTimeScoreRenderers = new Renderer[3];
	public Renderer[] silverTimeScoreRenderers = new Renderer[3];
	public Renderer[] bronzeTimeScoreRenderers = new Renderer[3];

	public Renderer[] goldCoinScoreRenderers = new Renderer[2];
	public Renderer[] silverCoinScoreRenderers = new Renderer[2];
	public Renderer[] bronzeCoinScoreRenderers = new Renderer[2];

	public Renderer[] goldFlipScoreRenderers = new Renderer[2];
	public Renderer[] silverFlipScoreRenderers = new Renderer[2];
	public Renderer[] bronzeFlipScoreRenderers = new Renderer[2];

	/// <summary>
	/// Index 0 is gold, 1 silver, 2 bronze, matching the benchmark arrays and badgeRenderers.
	/// </summary>
	public Renderer[] timeCircles = new Renderer[3];
	public Renderer[] coinCircles = new Renderer[3];
	public Renderer[] flipCircles = new Renderer[3];

	/// <summary>
	/// Benchmarks per tier in units (seconds, coins, flips), each paired in Awake with that tier's
	/// digit renderers.
	/// </summary>
	private int[] timeScores = new int[3];
	private Renderer[][] timeScoreRenderers = new Renderer[3][];
	private int[] coinScores = new int[3];
	private Renderer[][] coinScoreRenderers = new Renderer[3][];
	private int[] flipScores = new int[3];
	private Renderer[][] flipScoreRenderers = new Renderer[3][];
	//targets for counting
	private float[] playerCoinTargets = new float[2];
	/// <summary>
	/// Targets are texture offsets, digit/10 for each renderer, not counts; e.g. 37 coins gives 0.3
	/// and 0.7.
	/// </summary>
	private float[] playerTimeTargets = new float[3];
	private float[] playerFlipTargets = new float[2];

	public GameObject scoreParticle;
	//PRIVATE VARIABLES==================
	private float basicTimer = 0.1f, basicTimerReset;
	/// <summary>
	/// Both timers keep these first values only until Awake copies them into the Reset fields and
	/// zeroes them.
	/// </summary>
	private float shortTimer = 0.0001f, shortTimerReset;
	/// <summary>
	/// Per tier, how many of the three categories have reached it; at 3 rolloutRanks lights that
	/// tier's badge.
	/// </summary>
	private int[] ranks = new int[3];

	private Shader unlitShader;
	private Menu scoreMenu;

	/// <summary>
	/// Done flags for the coin, flip and time counters, in that order.
	/// </summary>
	private bool[] scoreCounterSet = new bool[3]{false, false, false};

	private int levelNumber;

	//current values shown by the counters
	private float coinTicker;
	/// <summary>
	/// Tickers hold the counted value in units, rebuilt from the shown digits; rolloutRanks
	/// compares them with the benchmarks to light circles.
	/// </summary>
	private float timeTicker;
	private float flipTicker;

	//===========================================

	
	void Awake()
	{
		// When the object has no AudioSource, two are added: one for one-shot page sounds and one
		// for the page loop.
		if(!GetComponent<AudioSource>())
		{
			gameObject.AddComponent<AudioSource>();
			gameObject.AddComponent<AudioSource>();
		}

		// The first source found becomes the one-shot player; every later one overwrites
		// audio_Loop, so the last source wins.
		foreach(AudioSource source in GetComponents<AudioSource>())
		{
			source.rolloffMode = AudioRolloffMode.Logarithmic;
			if(audio_OneShot == null)
			{
				audio_OneShot = source;
			}
			else
			{
				audio_Loop = source;
			}
		}

		audio_OneShot.volume = 0.7f;
		audio_Loop.volume = 0.7f;


		// The configured intervals become reset values and the timers start at zero, so each first
		// step comes on the second counting frame: one frame decrements below zero, the next
		// steps.
		basicTimerReset = basicTimer;
		basicTimer = 0.0f;
		shortTimerReset = shortTimer;
		shortTimer = 0.0f;

		// Tier order 0 gold, 1 silver, 2 bronze lets setStartMaterials and the rollouts index
		// benchmarks and renderers together.
		timeScoreRenderers[0] = goldTimeScoreRenderers;
		timeScoreRenderers[1] = silverTimeScoreRenderers;
		timeScoreRenderers[2] = bronzeTimeScoreRenderers;

		coinScoreRenderers[0] = goldCoinScoreRenderers;
		coinScoreRenderers[1] = silverCoinScoreRenderers;
		coinScoreRenderers[2] = bronzeCoinScoreRenderers;

		flipScoreRenderers[0] = goldFlipScoreRenderers;
		flipScoreRenderers[1] = silverFlipScoreRenderers;
		flipScoreRenderers[2] = bronzeFlipScoreRenderers;

		//grab all scoreboard rednderers together so a material/texture can be applied to each
		var renderers = new System.Collections.Generic.List<Renderer>();
		renderers.AddRange(levelNumberRenderers);

		renderers.AddRange(playerScoreTimeRenderers);
		renderers.AddRange(playerScoreCoinRenderers);
		renderers.AddRange(playerScoreFlipRenderers);
		
		renderers.AddRange(goldTimeScoreRenderers);
		renderers.AddRange(silverTimeScoreRenderers);
		renderers.AddRange(bronzeTimeScoreRenderers);
		
		renderers.AddRange(goldCoinScoreRenderers);
		renderers.AddRange(silverCoinScoreRenderers);
		renderers.AddRange(bronzeCoinScoreRenderers);
		
		renderers.AddRange(goldFlipScoreRenderers);
		renderers.AddRange(silverFlipScoreRenderers);
		renderers.AddRange(bronzeFlipScoreRenderers);

		unlitShader = Shader.Find("Unlit/Transparent");

		int i = 0;
		foreach(var renderer in renderers)
		{
			// Each renderer gets its own material instance so its offset, and so its digit,
			// changes independently; the 0.1 vertical scale shows one of ten stacked digits.
			renderer.material = new Material(unlitShader);
			renderer.material.name = "Score Number " + i.ToString();
			//set texture for this material/renderer
			renderer.material.mainTexture = numberTexture;
			//adjust texture x and y scale so one number is displayed
			renderer.material.mainTextureScale = new Vector2(1.0f, 1.0f/10.0f);

			i++;
		}

		// Swapped after the loop so the middle time digit reads from its own texture while keeping
		// the one-digit scale.
		playerScoreTimeRenderers[1].material.mainTexture = tensOfSecondsTexture;
	}


	
	void Start()
	{
		// Buttons stay off until the count finishes and Update turns them on.
		scoreMenu = GetComponent<Menu>();
		scoreMenu.allowActivateButtons = false;

		levelNumber = GameManager.currentScene;

		// Benchmarks must be computed before setStartMaterials draws them and before the target
		// setters read the bronze values.
		perfectTimeScore = GameManager.score_goalTime;
		perfectCoinScore = GameManager.score_goalCoins;
		perfectFlipScore = GameManager.score_goalFlips;
		calculateScores();

		setStartMaterials();

		// Recorded results must be read before the target setters, which turn them into digit
		// offsets.
		totalSeconds = GameManager.score_recordedTime;
		totalCoins = GameManager.score_recordedCoins;
		totalFlips = GameManager.score_recordedFlips;
		setTimeTargets();
		setCoinTargets();
		setFlipTargets();

		//set all ranks to false
		foreach(var r in coinCircles)
		{
			r.enabled = false;
		}
		foreach(var r in timeCircles)
		{
			r.enabled = false;
		}
		foreach(var r in flipCircles)
		{
			r.enabled = false;
		}
		
		// Badges stay hidden until rolloutRanks finds all three categories at a tier.
		foreach(var r in badgeRenderers)
		{
			r.enabled = false;
		}

		counterLoopSound = GameManager.audioAssets.counterLoop;
		rankSound = GameManager.audioAssets.rank;
		// Replaces whatever was set on these public fields with the shared sources from
		// GameManager.
		counterSource = GameManager.commonAssets.counterSource;
		ranksSource = GameManager.commonAssets.ranksSource;

		pageUpStartSound = GameManager.audioAssets.pageFlip_Up_Start;
		pageDownEndSound = GameManager.audioAssets.pageFlip_Down_End;
		pageMiddleLoopSound = GameManager.audioAssets.pageFlip_Middle_Loop;
	}


	
	void Update()
	{
		//don't do anything whilst page is still animating in
		if(animation.isPlaying)
			return;

		// Counting phase: runs each frame until every counter reports done or Select is pressed.
		if(!mScoresCounted)
		{
			//keep playing counter loop whilst counting
			counterSource.clip = counterLoopSound;
			counterSource.loop = true;
			if(!counterSource.isPlaying) counterSource.Play();

			// Skipping writes the final digits at once and sets the tickers to the totals, so one
			// rolloutRanks call lights every circle and badge the result earns.
			if(Input.GetButtonDown("Select"))
			{
				mScoresCounted = true;
				mSkipped = true;
				setScoreMaterialsInstantly();
				coinTicker = totalCoins;
				flipTicker = totalFlips;
				timeTicker = totalSeconds;
				rolloutRanks();
			}

			// This is checked before this frame's steps, so completion is seen one frame later,
			// and the result is saved in the next Update; a skip ends the count at once.
			mScoresCounted = mSkipped || (scoreCounterSet[0] && scoreCounterSet[1] && scoreCounterSet[2]);

			// Coins and flips share one timer, so both advance one step per 0.1 s; a finished
			// counter is called again and keeps returning true.
			if(!scoreCounterSet[0] || !scoreCounterSet[1])
			{
				if(basicTimer < 0.0f)
				{
					scoreCounterSet[0] = rolloutPlayerCoinScores();
					scoreCounterSet[1] = rolloutPlayerFlipScores();
					basicTimer = basicTimerReset;
				}
				else
				{
					basicTimer -= Time.deltaTime;
				}
			}

			// The time counter resets to 0.0001 s, so at common frame rates it steps every other
			// frame: one frame drops below zero, the next steps and resets.
			if(!scoreCounterSet[2])
			{
				if(shortTimer < 0.0f)
				{
					scoreCounterSet[2] = rolloutPlayerTimeScore();
					shortTimer = shortTimerReset;
				}
				else
				{
					shortTimer -= Time.deltaTime;
				}
			}


			// Runs every counting frame so circles light as soon as a ticker crosses a benchmark.
			rolloutRanks();
		}
		else
		{
			// totalRank counts badges earned, so 3 - totalRank is the stored rank, lower being
			// better: all three badges give 0, none gives 3.
			int currentRank = Mathf.Abs(3 - totalRank);
			//don't save levelRank if player is in the end cutscene
			if(levelNumber > 0 && currentRank < GameManager.levelRanks[levelNumber - 1])
			{
				// Only a better (lower) rank replaces the one stored for this level, whose slot is
				// levelNumber - 1.
				GameManager.levelRanks[levelNumber - 1] = currentRank;
			}
			scoreMenu.allowActivateButtons = true;
			// Destroy takes effect after this frame, so the check below still runs once more.
			Destroy(this);
		}

		// Also stops the loop on the very frame the count finishes or is skipped.
		if(mScoresCounted)
			counterSource.Stop();
	}//update
	
	
	/// <summary>
	/// Calculates the target for each respective counter based on player's actual score and those from the preset scores.
	/// </summary>
	private void calculateScores()
	{
		// Time and flips are lower-is-better, so silver and bronze allow double and triple the
		// goal; a 45 s goal gives 45, 90, 135.
		timeScores[0] = perfectTimeScore;
		timeScores[1] = Mathf.RoundToInt(perfectTimeScore*2);
		timeScores[2] = Mathf.RoundToInt(perfectTimeScore*3);
		
		// Coins are higher-is-better: silver needs 70 % and bronze 40 % of the goal, e.g. 20 gives
		// 20, 14, 8.
		coinScores[0] = perfectCoinScore;
		coinScores[1] = Mathf.RoundToInt(perfectCoinScore*0.7f);
		coinScores[2] = Mathf.RoundToInt(perfectCoinScore*0.4f);
		
		flipScores[0] = perfectFlipScore;
		flipScores[1] = Mathf.RoundToInt(perfectFlipScore*2);
		flipScores[2] = Mathf.RoundToInt(perfectFlipScore*3);
	}//calculate scores
	
	
	private void setStartMaterials()
	{
		// Draws the fixed parts: the two-digit level number and the nine benchmark readouts.
		setGeneralMaterialOffsets(levelNumber, levelNumberRenderers);
		
		for(int i=0; i<3; i++)
		{
			setTimerMaterialOffsets(timeScores[i], timeScoreRenderers[i]);
		}
		
		for(int i=0; i<3; i++)
		{
			setGeneralMaterialOffsets(coinScores[i], coinScoreRenderers[i]);
		}
		
		for(int i=0; i<3; i++)
		{
			setGeneralMaterialOffsets(flipScores[i], flipScoreRenderers[i]);
		}
	}//set start materials
	
	
	/// <summary>
	/// Level goals from GameManager; the gold benchmarks equal them.
	/// </summary>
	private int perfectTimeScore;
	private int perfectCoinScore;
	private int perfectFlipScore;
	
	/// <summary>
	/// The player's recorded results, the values every counter ends on.
	/// </summary>
	private float totalSeconds;
	private float totalCoins;
	private float totalFlips;
	
	void setTimeTargets()
	{
		// The time display starts at the bronze time, or at the player's time if that is larger,
		// and counts down. E.g. bronze 135 and recorded 100: it starts at 2:15 (offsets 0.2, 0.1,
		// 0.5) and targets 1:40 (0.1, 0.4, 0.0).
		if(totalSeconds < timeScores[2])
		{
			timeTicker = timeScores[2];
		}
		else
		{
			timeTicker = totalSeconds;
		}

		float minutes = Mathf.FloorToInt(timeTicker/60.0f);
		float remainder = Mathf.RoundToInt(timeTicker%60);
		float tensOfSeconds = Mathf.FloorToInt(remainder/10.0f);
		float singleSeconds = remainder%10.0f;

		playerScoreTimeRenderers[0].material.mainTextureOffset = new Vector2(0, minutes/10.0f);
		playerScoreTimeRenderers[1].material.mainTextureOffset = new Vector2(0, tensOfSeconds/10.0f);
		playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, singleSeconds/10.0f);

		// Same split for the recorded time; these offsets are what rolloutPlayerTimeScore must
		// reach.
		minutes = Mathf.FloorToInt(totalSeconds/60.0f);
		remainder = Mathf.RoundToInt(totalSeconds%60);
		tensOfSeconds = Mathf.FloorToInt(remainder/10.0f);
		singleSeconds = remainder%10.0f;

		playerTimeTargets[0] = minutes/10.0f;
		playerTimeTargets[1] = tensOfSeconds/10.0f;
		playerTimeTargets[2] = singleSeconds/10.0f;
	}
	
	void setCoinTargets()
	{
		// Coins count up from the 00 that every new material starts at, so only targets are set:
		// 37 gives 0.3 and 0.7.
		playerCoinTargets[0] = Mathf.FloorToInt(totalCoins/10);
		playerCoinTargets[0] /= 10.0f;
		playerCoinTargets[1] = totalCoins%10;
		playerCoinTargets[1] /= 10.0f;
	}
	
	void setFlipTargets()
	{
		// Flips start at the bronze count, or the player's count if larger, and count down; bronze
		// 12 and recorded 5 start at digits 1 and 2 and target 0.0 and 0.5.
		if(totalFlips < flipScores[2])
		{
			flipTicker = flipScores[2];
		}
		else
		{
			flipTicker = totalFlips;
		}

		float tens = Mathf.FloorToInt(flipTicker/10.0f);
		float ones = flipTicker%10.0f;
		
		playerScoreFlipRenderers[0].material.mainTextureOffset = new Vector2(0, tens/10.0f);
		playerScoreFlipRenderers[1].material.mainTextureOffset = new Vector2(0, ones/10.0f);

		playerFlipTargets[0] = Mathf.FloorToInt(totalFlips/10.0f);
		playerFlipTargets[0] /= 10.0f;
		playerFlipTargets[1] = totalFlips%10.0f;
		playerFlipTargets[1] /= 10.0f;
	}

	void setScoreMaterialsInstantly()
	{
		// Used on skip: writes the final digits directly instead of stepping.
		setGeneralMaterialOffsets(totalCoins, playerScoreCoinRenderers);
		setTimerMaterialOffsets(totalSeconds, playerScoreTimeRenderers);
		setGeneralMaterialOffsets(totalFlips, playerScoreFlipRenderers);
	}

	private int totalRank = 0;

	void getRanks()
	{
		totalRank = 0;//reset total first

		//iterate through each score benchmark to see where the player ranks
		for(int i=0; i<3; i++)
		{
			//time -----
			if(totalSeconds <= timeScores[i])
			{
				timeCircles[i].enabled = true;
			}
			else
			{
				if(i+1 > totalRank)
				{
					totalRank = i+1;
				}
				timeCircles[i].enabled = false;
			}

			//coins -----
			if(totalCoins >= coinScores[i])
			{
				coinCircles[i].enabled = true;
			}
			else
			{
				if(i+1 > totalRank)
				{
					totalRank = i+1;
				}
				coinCircles[i].enabled = false;
			}

			//flips -----
			if(totalFlips <= flipScores[i])
			{
				flipCircles[i].enabled = true;
			}
			else
			{
				if(i+1 > totalRank)
				{
					totalRank = i+1;
				}
				flipCircles[i].enabled = false;
			}
		}//for

		//rank order: gold, silver, bronze
		for(int i=0; i<3; i++)
		{
			if(3-totalRank >= i)
			{
				badgeRenderers[i].enabled = true;
			}
		}

		//don't save levelRank if player is in the end cutscene
		if(levelNumber > 0)
			GameManager.levelRanks[levelNumber - 1] = totalRank;

	}


	void setGeneralMaterialOffsets(float number, Renderer[] renderers)
	{
		// Two digits from tens and ones: 47 gives offsets 0.4 and 0.7.
		float tens = Mathf.FloorToInt(number/10.0f);
		float ones = number%10.0f;
		//primary renderer uses tens offset, secondary renderer uses ones offset
		renderers[0].material.mainTextureOffset = new Vector2(0, tens/10.0f);
		renderers[1].material.mainTextureOffset = new Vector2(0, ones/10.0f);
	}//set general material offsets
	
	
	void setTimerMaterialOffsets(float timeInSeconds, Renderer[] renderers)
	{
		// Splits seconds into M:SS: 135 gives minutes 2, tens 1, singles 5, offsets 0.2, 0.1, 0.5.
		float minutes = Mathf.FloorToInt(timeInSeconds/60.0f);
		float remainder = Mathf.RoundToInt(timeInSeconds%60);
		float tensOfSeconds = Mathf.FloorToInt(remainder/10.0f);
		float singleSeconds = remainder%10.0f;
		
		// From ten minutes on the display shows 9:59, the largest value it can hold.
		if(minutes >= 10.0f)
		{
			renderers[0].material.mainTextureOffset = new Vector2(0, 0.9f);
			renderers[1].material.mainTextureOffset = new Vector2(0, 0.5f);
			renderers[2].material.mainTextureOffset = new Vector2(0, 0.9f);
		}
		else
		{
			renderers[0].material.mainTextureOffset = new Vector2(0, minutes/10.0f);
			renderers[1].material.mainTextureOffset = new Vector2(0, tensOfSeconds/10.0f);
			renderers[2].material.mainTextureOffset = new Vector2(0, singleSeconds/10.0f);
		}
	}//set timer material offsets
	
	bool rolloutPlayerCoinScores()
	{
		// The current digits are read straight from the materials, so the renderers themselves
		// hold the counter state.
		float tens = playerScoreCoinRenderers[0].material.mainTextureOffset.y;
		float ones = playerScoreCoinRenderers[1].material.mainTextureOffset.y;

		// Counts up one per call: while the tens digit is short of its target, the ones digit
		// climbs and carries at 9 (19 becomes 20); then the ones digit climbs alone to its target.
		// Counting 00 to 37 takes 37 calls, 3.7 s at the 0.1 s step.
		if(!Mathf.Approximately(tens, playerCoinTargets[0]))
		{
			if(Mathf.Approximately(ones, 0.9f))
			{
				playerScoreCoinRenderers[1].material.mainTextureOffset = Vector2.zero;//reset to 0
				playerScoreCoinRenderers[0].material.mainTextureOffset = new Vector2(0, tens + 0.1f);//add 1
			}
			else
			{
				playerScoreCoinRenderers[1].material.mainTextureOffset = new Vector2(0, ones + 0.1f);//add 1
			}

		}
		else
		{
			if(!Mathf.Approximately(ones, playerCoinTargets[1]))
			{
				playerScoreCoinRenderers[1].material.mainTextureOffset = new Vector2(0, ones + 0.1f);//add 1
			}
			else
			{
				coinTicker = totalCoins;
				return true;
			}
		}

		// Rebuilds the shown count: tens offset times 100 plus ones offset times 10, so 0.3 and
		// 0.4 read as 34.
		coinTicker = (Mathf.FloorToInt(tens *100.0f)) + (Mathf.FloorToInt(ones*10.0f));//gets the total count


		return false;
	}
	
	bool rolloutPlayerFlipScores()
	{
		float tens = digitOffset(playerScoreFlipRenderers[0]);
		float ones = digitOffset(playerScoreFlipRenderers[1]);
		
		// Counts down one per call, borrowing from tens when ones is at 0, e.g. 12, 11, 10, 09,
		// down to a target of 05.
		if(!Mathf.Approximately(tens, playerFlipTargets[0]))
		{
			if(Mathf.Approximately(ones, 0.0f))//ones back to 9 and take away one from tens
			{
				playerScoreFlipRenderers[1].material.mainTextureOffset = new Vector2(0, 0.9f);
				playerScoreFlipRenderers[0].material.mainTextureOffset = new Vector2(0, tens - 0.1f);//take away 1
			}
			else
			{
				playerScoreFlipRenderers[1].material.mainTextureOffset = new Vector2(0, ones - 0.1f);//take away 1
			}
		}
		else
		{
			if(!Mathf.Approximately(ones, playerFlipTargets[1]))
			{
				playerScoreFlipRenderers[1].material.mainTextureOffset = new Vector2(0, ones - 0.1f);//take away 1
			}
			else
			{
				flipTicker = totalFlips;
				return true;
			}
		}
		
		// Same rebuild as the coin ticker, giving the flip count that rolloutRanks checks against
		// the benchmarks.
		flipTicker = (Mathf.FloorToInt(tens *100.0f)) + (Mathf.FloorToInt(ones*10.0f));//gets the total count

		return false;
	}
	
	bool rolloutPlayerTimeScore()
	{
		float minutes = digitOffset(playerScoreTimeRenderers[0]);
		float tensOfSeconds = digitOffset(playerScoreTimeRenderers[1]);
		float singleSeconds = digitOffset(playerScoreTimeRenderers[2]);

		// Counts the clock down one second per call; the branches borrow from tens of seconds and
		// minutes until each digit meets its target, most significant first.
		if(!Mathf.Approximately(minutes, playerTimeTargets[0]))
		{
			//try rolling to half second zero first
			if(Mathf.Approximately(singleSeconds, 0))
			{
				//try rolling to second zero next
				if(Mathf.Approximately(tensOfSeconds, 0))
				{
					//try rolling to minutes
					playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, 0.9f);
					// Borrowing a minute sets the seconds to 59: 2:00 becomes 1:59, offsets 0.1,
					// 0.5, 0.9.
					playerScoreTimeRenderers[1].material.mainTextureOffset = new Vector2(0, 0.5f);
					playerScoreTimeRenderers[0].material.mainTextureOffset = new Vector2(0, minutes - 0.1f);
				}
				else
				{
					playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, 0.9f);
					playerScoreTimeRenderers[1].material.mainTextureOffset = new Vector2(0, tensOfSeconds - 0.1f);
				}
			}
			else
			{
				playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, singleSeconds - 0.1f);
			}
		}
		else
		{
			if(!Mathf.Approximately(tensOfSeconds, playerTimeTargets[1]))
			{
				if(Mathf.Approximately(singleSeconds, 0))
				{
					playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, 0.9f);
					playerScoreTimeRenderers[1].material.mainTextureOffset = new Vector2(0, tensOfSeconds - 0.1f);
				}
				else
				{
					playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, singleSeconds - 0.1f);
				}
			}
			else
			{
				if(!Mathf.Approximately(singleSeconds, playerTimeTargets[2]))
				{
					playerScoreTimeRenderers[2].material.mainTextureOffset = new Vector2(0, singleSeconds - 0.1f);
				}
				else
				{
					timeTicker = totalSeconds;
					return true;
				}
			}
		}
		// Ticker in seconds: minutes offset times 600, tens times 100, singles times 10; offsets
		// 0.1, 0.5, 0.9 give 60 + 50 + 9 = 119.
		timeTicker = (Mathf.FloorToInt(minutes*600.0f)) + (Mathf.FloorToInt(tensOfSeconds*100.0f)) + (Mathf.FloorToInt(singleSeconds*10.0f));

		return false;
	}
	
	
	// A digit counted down by tenths drifts off its tenth (0.9 less nine tenths is -7e-8, which
	// Approximately never takes for 0), so the offset is read back as the digit it stands for.
	float digitOffset(Renderer digit)
	{
		return Mathf.Round(digit.material.mainTextureOffset.y * 10.0f) / 10.0f;
	}
	
	void rolloutRanks()
	{
		// Each tier lights its circle once per category when the ticker passes its benchmark:
		// coins at or above, flips and time at or below. The enabled check keeps the particle and
		// sound to one per circle.
		ranksSource.clip = rankSound;
		for(int i=0; i<3; i++)
		{
			if(coinTicker >= coinScores[i])//ticker hit the target score
			{
				if(!coinCircles[i].enabled)//play only once
				{
					Instantiate(scoreParticle, coinCircles[i].transform.position, Quaternion.identity);
					coinCircles[i].enabled = true;
					ranks[i]++;
					ranksSource.Play();
				}
			}
			
			//flip scores
			if(flipTicker <= flipScores[i])//ticker hit the target score
			{
				if(!flipCircles[i].enabled)//play only once
				{
					Instantiate(scoreParticle, flipCircles[i].transform.position, Quaternion.identity);
					flipCircles[i].enabled = true;
					ranks[i]++;
					ranksSource.Play();
				}
			}
			
			//time scores
			if(timeTicker <= timeScores[i])//ticker hit the target score
			{
				if(!timeCircles[i].enabled)//play only once
				{
					Instantiate(scoreParticle, timeCircles[i].transform.position, Quaternion.identity);
					timeCircles[i].enabled = true;
					ranks[i]++;
					ranksSource.Play();
				}
			}
			
			// A tier's badge lights when all three categories reached it; each badge adds one to
			// totalRank.
			if(!badgeRenderers[i].enabled && ranks[i] == 3)
			{
				badgeRenderers[i].enabled = true;
				Instantiate(scoreParticle, badgeRenderers[i].transform.position, Quaternion.identity);
				totalRank++;
				ranksSource.Play();
			}
		}

	}

	void transitionPageStartSound()
	{
		// Each forward method returns at once when GameManager.reverseTransition is set and each
		// reverse method when it is not, so only one pair makes sound per transition.
		if(GameManager.reverseTransition) { return; }

		audio_OneShot.clip = pageUpStartSound[Random.Range(0, pageUpStartSound.Length)];
		audio_OneShot.Play();
		
		// Starting the page loop here and stopping it in the down-end method brackets the page
		// movement; the isPlaying check keeps a running loop from restarting.
		audio_Loop.loop = true;
		audio_Loop.clip = pageMiddleLoopSound;
		if(!audio_Loop.isPlaying) audio_Loop.Play();
	}
	
	void transitionPageDownEndSound()
	{
		if(GameManager.reverseTransition) { return; }

		audio_OneShot.clip = pageDownEndSound[Random.Range(0, pageDownEndSound.Length)];
		audio_OneShot.Play();
		
		if(audio_Loop.isPlaying) audio_Loop.Stop();
	}

	/// <summary>
	/// Same sounds as the forward start, gated the other way.
	/// </summary>
	void reverseTransitionPageStartSound()
	{
		if(!GameManager.reverseTransition) { return; }
		
		audio_OneShot.clip = pageUpStartSound[Random.Range(0, pageUpStartSound.Length)];
		audio_OneShot.Play();
		
		audio_Loop.loop = true;
		audio_Loop.clip = pageMiddleLoopSound;
		if(!audio_Loop.isPlaying) audio_Loop.Play();
	}

	void reverseTransitionPageDownEndSound()
	{
		if(!GameManager.reverseTransition) { return; }
		
		audio_OneShot.clip = pageDownEndSound[Random.Range(0, pageDownEndSound.Length)];
		audio_OneShot.Play();
		
		if(audio_Loop.isPlaying) audio_Loop.Stop();
	}
}//scoreboard
