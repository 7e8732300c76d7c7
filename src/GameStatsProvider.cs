/*
 * Static tables of per-scene and per-area numbers, keyed by the scene name constants declared
 * here. baseItemDropRate and stagesScores map those names to a drop rate and a score. The float
 * arrays are weight charts whose positions match the ids returned by PowerUpProvider.GetIdOf. All
 * fields are public static and mutable, so a change made by any caller is seen by every other
 * reader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStatsProvider
{
	/// <summary>
	/// DISTANCE_REACHED and BETTY are keys in neither dictionary below, and boss scenes appear only
	/// in stagesScores. Indexing either dictionary with a missing key throws KeyNotFoundException.
	/// </summary>
	public const string DISTANCE_REACHED    = "distancereached";
	public const string NEGAJAILONE         = "NegaJailAreaOne";
	public const string NEGAJAILTWO         = "NegaJailAreaTwo";
	public const string NEGAJAILTHREE       = "NegaJailAreaThree";
	public const string JACO                = "JacoBossScene";
	public const string BIRDRO              = "BirdroBossScene";
	public const string KNIGHT              = "EternityKnight";
	public const string ARMORBETTY          = "ArmorBetty";
	public const string BETTY               = "Betty";
	public const string PEAKMASTER          = "PeakMasterBossScene";
	public const string HIRON               = "HironBossScene";
	public const string AVIARYONE           = "AviaryAreaOne";
	public const string AVIARYTWO           = "AviaryAreaTwo";
	public const string AVIARYTHREE         = "AviaryAreaThree";
	public const string HELLAREAONE         = "HellAreaOne";
	public const string HELLAREATWO         = "HellAreaTwo";
	public const string HELLAREATHREE       = "HellAreaThree";
	public const string ULTRALIGHTAREAONE   = "UltraLightAreaOne";
	public const string ULTRALIGHTAREATWO   = "UltraLightAreaTwo";
	public const string ULTRALIGHTAREATHREE = "UltraLightAreaThree";
	public const string FINALAREA           = "FinalArea";


	public static Dictionary<string, float> baseItemDropRate = new Dictionary<string, float>
	{
		{ NEGAJAILONE          , 0.3f  },
		{ NEGAJAILTWO          , 0.15f },
		{ NEGAJAILTHREE        , 0.05f },
		{ AVIARYONE            , 0.08f },
		{ AVIARYTWO            , 0.1f  },
		{ AVIARYTHREE          , 0.11f },
		{ HELLAREAONE          , 0.13f },
		{ HELLAREATWO          , 0.13f },
		{ HELLAREATHREE        , 0.13f },
		{ ULTRALIGHTAREAONE    , 0.13f },
		{ ULTRALIGHTAREATWO    , 0.13f },
		{ ULTRALIGHTAREATHREE  , 0.13f },
		{ FINALAREA            , 0.23f }
	};


	public static Dictionary<string, float> stagesScores = new Dictionary<string, float>
	{
		{ NEGAJAILONE          , 50f     },
		{ NEGAJAILTWO          , 75f     },
		{ NEGAJAILTHREE        , 95f     },
		{ AVIARYONE            , 105f    },
		{ AVIARYTWO            , 150f    },
		{ AVIARYTHREE          , 185f    },
		{ HELLAREAONE          , 200f    },
		{ HELLAREATWO          , 230f   },
		{ HELLAREATHREE        , 260f    },
		{ ULTRALIGHTAREAONE    , 290f    },
		{ ULTRALIGHTAREATWO    , 320f    },
		{ ULTRALIGHTAREATHREE  , 340f    },
		{ JACO                 , 370f   }, 
		{ BIRDRO               , 400f   },
		{ ARMORBETTY           , 400f   },
		{ KNIGHT               , 400f   },
		{ PEAKMASTER           , 425f   },
		{ FINALAREA            , 4000f   },
		{ HIRON                , 100000f }
	};

	/// <summary>
	/// Each of the four stage charts holds 17 weights, one per id 0..16. GetChartedUpgrades
	/// multiplies a weight by 100 to get a copy count, so negaJail's first value 0.75 gives
	/// HAIR_GEL 75 copies.
	/// </summary>
	public static float[] negaJail     = new []{0.75f, 0.34f,0.7f, 0.1f, 0.6f, 0.7f, 0.3f, 0.1f, 0.8f, 0.9f ,0.2f, 0.6f, 0.8f, 0.6f, 0.85f, 0.21f, 0.05f };
	public static float[] aviary       = new []{0.55f, 0.5f, 0.5f, 0.2f, 0.2f, 0.1f, 0.5f, 0.5f, 0.2f, 0.9f ,0.4f, 0.6f, 0.2f, 0.6f, 0.1f , 0.24f, 0.05f };
	public static float[] hell         = new []{0.1f, 0.9f, 0.9f, 0.3f, 0.6f, 0.7f, 0.99f, 0.5f, 0.01f, 0.01f ,0.6f, 0.6f, 0.8f, 0.6f, 0.85f, 0.28f, 0.05f};
	public static float[] ultra        = new []{0.75f, 0.34f,0.7f, 0.9f, 0.6f, 0.1f, 0.99f, 0.99f, 0.8f, 0.9f ,0.2f, 0.6f, 0.8f, 0.6f, 0.85f, 0.4f, 0.1f };
	/// <summary>
	/// This array has 12 entries, fewer than the 17 ids, so not every GetIdOf result is a valid
	/// index into it.
	/// </summary>
	public static float[] negaJailItemDrop = new []{0.99f, 0.99f, 0.06f, 0.7f, 0.4f, 0.2f, 0.6f, 0.98f, 0.56f, 0.65f ,0.78f, 0.9f };

}
