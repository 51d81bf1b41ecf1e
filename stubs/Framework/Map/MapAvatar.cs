// Replacement for the maker's map library: an avatar (portrait) standing on a map dot.
using Synetro;
using System.Collections;
using UnityEngine;

public class MapAvatar : MonoBehaviour
{
	public interface IDataRetriever
	{
		AnimationCurve GetMovementCurve { get; }

		Vector3 GetDotPosition(int dotIndex);
	}

	public MapAvatarDataProvider DataProvider { get; private set; }

	public IDataRetriever Retriever { get; private set; }

	/// <summary>
	/// The user the avatar shows (the player's own when null).
	/// </summary>
	public CloudUser User { get; private set; }

	public bool IsVip { get; private set; }

	/// <summary>
	/// The portrait shown: the user's picture id when there is one, otherwise the default.
	/// </summary>
	public string Portrait { get; private set; }

	public int LevelIndex { get; set; }

	public void Initialize(MapAvatarDataProvider dataProvider, CloudUser user, IDataRetriever retriever = null)
	{
		DataProvider = dataProvider;
		User = user;
		Retriever = retriever ?? dataProvider as IDataRetriever;
		SetVIP(dataProvider != null && dataProvider.IsPlayerVip);
		UpdatePortrait();
	}

	public void SetVIP(bool isVip)
	{
		IsVip = isVip;
	}

	public void UpdatePortrait()
	{
		Portrait = DataProvider != null ? DataProvider.GetPortrait(User) : "default";
	}

	/// <summary>
	/// Walks from one dot to another along the retriever's movement curve.
	/// </summary>
	public IEnumerator MoveToLevel(int fromIndex, int toIndex, float duration)
	{
		LevelIndex = toIndex;
		if (Retriever == null)
		{
			yield break;
		}
		Vector3 from = Retriever.GetDotPosition(fromIndex);
		Vector3 to = Retriever.GetDotPosition(toIndex);
		AnimationCurve curve = Retriever.GetMovementCurve;
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / duration);
			transform.position = Vector3.Lerp(from, to, curve != null ? curve.Evaluate(t) : t);
			yield return null;
		}
		transform.position = to;
	}
}
