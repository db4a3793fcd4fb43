/// <summary>
/// Contract for a readiness check plus two hooks that each receive a scene name.
/// </summary>
public interface ISceneLoadEventHandler
{
    bool IsReady();
    void OnPreLoadScene(string sceneName);
    void OnPostLoadScene(string sceneName);
}
