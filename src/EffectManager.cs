/*
 * Spawns the game's named visual effects (labels, messages, blasts, stars, fireworks, collected
 * pieces) through the shared EffectPool. The class is a singleton asset loaded from its resource
 * path. Each public method picks a prefab name and passes the position, layer and any extra
 * parameters to the pooled spawner. Effects that the caller needs to control afterwards are
 * returned, and DespawnEffect hands a transform back to the pool.
 */
using VelviNia.Foundation.Effects;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

[SingletonAssetPath("Assets/[Database]/Resources/EffectManager.asset")]
public class EffectManager : SingletonAsset<EffectManager>
{
	SpawnedEffect SpawnEffect(string prefabName, Vector3 worldPos, int layer, params object[] parameters)
	{
		// Extra parameters are passed through unchanged, so their order must match what the named
		// prefab expects.
		return EffectPool.Instance.SpawnEffect(prefabName, worldPos, layer, parameters);
	}

    public void DespawnEffect(Transform effect)
    {
        EffectPool.Instance.DespawnEffect(effect);
    }

	#region Public API

	public void SpawnDriftingLabel(Vector3 worldPos, int layer, int points, PieceColor color = PieceColor.Unknown, PieceType type = PieceType.Unknown)
	{
        // Converts the points to text and uses the string overload, so both overloads share the
        // same styling.
        SpawnDriftingLabel(worldPos, layer, points.ToString(), color, type);
	}

    public void SpawnDriftingLabel(Vector3 worldPos, int layer, string text, PieceColor color = PieceColor.Unknown, PieceType type = PieceType.Unknown)
    {
        // The drifting label gets the text plus a font style chosen from the piece type and
        // colour; with both Unknown the database's default style for that pair is used.
        object[] parameters = { text, Database.Pieces.GetFontStyleForPiece(type, color) };
        SpawnEffect("DriftingPoints", worldPos, layer, parameters);
    }
	
	public void SpawnGameMessage(Vector3 worldPos, int layer, string line1, string line2 = "")
	{
		// line2 defaults to an empty string, so the message effect always receives two lines.
		SpawnEffect("GameMessage", worldPos, layer, line1, line2);
	}
	
	public void SpawnAwesomeMessage(Vector3 worldPos, int layer, string line1)
	{
		SpawnEffect("AwesomeMessage", worldPos, layer, line1);
	}
	
	public void SpawnPresentMessage(Vector3 worldPos, int layer, string line1, string line2 = "")
	{
		SpawnEffect("PresentCollected", worldPos, layer, line1, line2);
	}
	
	public void SpawnPowerBlast(Vector3 worldPos, int layer)
	{
		SpawnEffect("PowerBlastEffect", worldPos, layer);
	}

	public void SpawnBigStars(Vector3 worldPos, int layer)
	{
		SpawnEffect("BigStarsEffect", worldPos, layer);
	}
	
	public void SpawnConfettiLevelDot(Vector3 worldPos, int layer) 
	{
		SpawnEffect("ConfettiLevelDot", worldPos, layer);
	}	
	
	public void SpawnRockBlast(Vector3 worldPos, int layer) 
	{
		SpawnEffect("RockBlast", worldPos, layer);
	}
	
	public void SpawnWaffleBlast(Vector3 worldPos, int layer) 
	{
		SpawnEffect("WaffleBlast", worldPos, layer);
	}
		
	public void SpawnIceBlast(Vector3 worldPos, int layer) 
	{
		SpawnEffect("IceBlast", worldPos, layer);
	}
	
	public void SpawnCoffeeBlast(Vector3 worldPos, int layer) 
	{
		SpawnEffect("CoffeeBlast", worldPos, layer);
	}
	
	public void SpawnKetchupBlast(Vector3 worldPos, int layer) 
	{
		SpawnEffect("KetchupBlast", worldPos, layer);
	}
	
	public void SpawnBlast(Vector3 worldPos, int layer, PieceColor color = PieceColor.Unknown, PieceType type = PieceType.Unknown)
	{
		// The cast assumes the "BlastEffect" prefab spawns a ParticleEffect; any other type throws
		// an InvalidCastException.
		var blast = (ParticleEffect)SpawnEffect("BlastEffect", worldPos, layer);

		// Pieces whose type has no colour get a white blast.
		Color clr = PiecesDatabase.PieceHasColor(type) ? Database.Pieces.GetBlastColor(color) : Color.white;

        // MainModule is a struct, but its setters write through to the particle system, so setting
        // startColor on the copy still colours the blast.
        var mainModule = blast.Particles.main;
        mainModule.startColor = clr;
    }
	
	public void SpawnFlowerExplosion(Vector3 worldPos, int layer) 
	{
		SpawnEffect("FlowerExplode", worldPos, layer);
	}

	public void SpawnToppingExplosion(Vector3 worldPos, int layer)
	{
		SpawnEffect("ToppingBlast", worldPos, layer);
	}

	public void SpawnStarGet(Vector3 worldPos, int layer)
	{
		SpawnEffect("StarGet", worldPos, layer);
	}
	
	public SpawnedEffect SpawnAddMove(Vector3 worldPos, int layer)
	{
		return SpawnEffect("AddMove", worldPos, layer);
	}

	public void SpawnFireworks(Vector3 worldPos, int layer)
	{
		SpawnEffect("Fireworks", worldPos, layer);
	}

	public SpawnedEffect SpawnCollectedPiece(Vector3 worldPos, int layer, PieceColor color, Vector3 endPosition)
	{
		// The effect receives the piece colour and the end position it travels to; the returned
		// handle lets the caller follow it.
		return SpawnEffect("CollectedPieceEffect", worldPos, layer, color, endPosition);
	}
	#endregion
}
