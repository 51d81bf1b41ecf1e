using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Piece prefabs, colours and animation curves, read through Database.Pieces. A level file stores
/// each cell's piece as one id: type * 10 + colour (e.g. a Blue Normal piece is 11, a Normal piece
/// of random colour 15).
/// </summary>
public class PiecesDatabase : ScriptableObject
{
	/// <summary>
	/// Share of plain pieces whose idle animation loops.
	/// </summary>
	public const float AnimatedPiecesPercentage = 0.3f;

	private const int ColorsPerType = 10;

	[Serializable]
	public class PiecePrefab
	{
		public PieceType type;
		public GameObject prefab;
	}

	public List<PiecePrefab> piecePrefabs = new List<PiecePrefab>();

	public AnimationCurve selectAnimCurve = AnimationCurve.EaseInOut(0f, 0f, 0.15f, 1f);
	public AnimationCurve unselectAnimCurve = AnimationCurve.EaseInOut(0f, 1f, 0.15f, 0f);
	public AnimationCurve dropEndWobble = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.3f, 0f));

	public List<Color> blastColors = new List<Color>
	{
		new Color(1f, 0.3f, 0.25f),
		new Color(0.3f, 0.55f, 1f),
		new Color(1f, 0.85f, 0.2f),
		new Color(0.4f, 0.9f, 0.3f),
		new Color(1f, 0.5f, 0.8f)
	};

	public List<UIFontStyle> fontStylePerColor = new List<UIFontStyle>();
	public UIFontStyle defaultFontStyle;

	[NonSerialized]
	private readonly Dictionary<PieceType, GameObject> generatedPrefabs = new Dictionary<PieceType, GameObject>();

	public static int GetPieceId(PieceType type, PieceColor color)
	{
		return (int)type * ColorsPerType + (int)color;
	}

	public static PieceType GetPieceType(int pieceId)
	{
		return (PieceType)(pieceId / ColorsPerType);
	}

	public static PieceColor GetPieceColor(int pieceId)
	{
		int color = pieceId % ColorsPerType;
		return color <= (int)PieceColor.Unknown ? (PieceColor)color : PieceColor.Unknown;
	}

	/// <summary>
	/// Types whose colour counts for chains and boosters.
	/// </summary>
	public static bool PieceHasColor(PieceType type)
	{
		switch (type)
		{
			case PieceType.Normal:
			case PieceType.PowerPiece:
			case PieceType.TimeBomb:
			case PieceType.Present:
			case PieceType.FrozenPiece:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Types that may follow each other in a dragged chain; colours are checked separately.
	/// </summary>
	public bool AreTypesDragCompatible(PieceType a, PieceType b)
	{
		return IsChainType(a) && IsChainType(b);
	}

	private static bool IsChainType(PieceType type)
	{
		switch (type)
		{
			case PieceType.Normal:
			case PieceType.PowerPiece:
			case PieceType.TimeBomb:
			case PieceType.Present:
			case PieceType.ColorDestroyer:
			case PieceType.BombRadiusDestroyer:
			case PieceType.Muffin:
				return true;
			default:
				return false;
		}
	}

	public Color GetBlastColor(PieceColor color)
	{
		int i = (int)color;
		return (i >= 0 && i < blastColors.Count) ? blastColors[i] : Color.white;
	}

	public UIFontStyle GetFontStyleForPiece(PieceType type, PieceColor color)
	{
		int i = (int)color;
		if (PieceHasColor(type) && i >= 0 && i < fontStylePerColor.Count && fontStylePerColor[i] != null)
		{
			return fontStylePerColor[i];
		}
		return defaultFontStyle;
	}

	/// <summary>
	/// The prefab set for the type, or else an inactive template made from the type's piece
	/// component the way the engine builds an empty prefab.
	/// </summary>
	public GameObject GetPrefabForType(PieceType type)
	{
		for (int i = 0; i < piecePrefabs.Count; i++)
		{
			if (piecePrefabs[i] != null && piecePrefabs[i].type == type && piecePrefabs[i].prefab != null)
			{
				return piecePrefabs[i].prefab;
			}
		}

		GameObject generated;
		if (generatedPrefabs.TryGetValue(type, out generated) && generated != null)
		{
			return generated;
		}
		generated = UnityEngine.Prefab.Create(GetComponentTypeForPiece(type), "Piece" + type).gameObject;
		generated.SetActive(false);
		generatedPrefabs[type] = generated;
		return generated;
	}

	/// <summary>
	/// The piece class each type behaves as. Webs are one-hit obstacles; drop pieces and presents
	/// are plain pieces.
	/// </summary>
	public static Type GetComponentTypeForPiece(PieceType type)
	{
		switch (type)
		{
			case PieceType.PowerPiece: return typeof(PowerPiece);
			case PieceType.TimeBomb: return typeof(TimeBomb);
			case PieceType.Obstacle: return typeof(Obstacle);
			case PieceType.JumperMonsterObstacle: return typeof(Obstacle);
			case PieceType.ColorDestroyer: return typeof(ColorDestroyer);
			case PieceType.BombRadiusDestroyer: return typeof(WarBee);
			case PieceType.Muffin: return typeof(Muffin);
			case PieceType.Coffee: return typeof(Coffee);
			case PieceType.JumperMonster: return typeof(JumperMonsterPiece);
			case PieceType.StompMonster: return typeof(DestroyerMonster);
			case PieceType.StompMonsterObstacle: return typeof(KetchupStain);
			case PieceType.FrozenPiece: return typeof(FillSpot);
			case PieceType.Fridge: return typeof(Fridge);
			case PieceType.Present: return typeof(Present);
			default: return typeof(Piece);
		}
	}
}
