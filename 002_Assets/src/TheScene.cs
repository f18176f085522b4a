using UnityEngine;

namespace FootballDrama
{
	/// <summary>
	/// Base of the component that each scene holds for its own settings.
	/// </summary>
	public abstract class TheScene : MonoBehaviour
	{
	}
}
