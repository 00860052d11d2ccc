/*
 * A voice demo's two speaking states: listening or talking.
 */
namespace ExitGames.Demos.DemoPunVoice
{
	public enum StateOfNoise { listening, talking }
}
