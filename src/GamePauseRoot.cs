/// <summary>
/// Pause screen; closing it also resumes the game through GameManager.
/// </summary>
public class GamePauseRoot : BaseRoot {

    public override void Close() {
        base.Close();
        MonoSingleton<GameManager>.Instance.Resume();
    }
}
