/// <summary>
/// Where the scripts' Print, PrintVars and PrintScores and their parameter errors go: the
/// on-screen messages and the log.
/// </summary>
public class GameDebug
{
    // Seconds a message stays on screen.
    private const float MessageDuration = 5.0f;

    public void Print(string message)
    {
        MonoSingleton<Messager>.Instance.Add(message, MessageDuration);
        UnityEngine.Debug.Log(message);
    }
}
