namespace SpeedBall
{
    /// <summary>A window that other windows keep shown (pinned) while they are up.</summary>
    public interface IUIPinup
    {
        void SetPinup(EmPinLevel reason);

        void UnSetPinup(EmPinLevel reason);
    }

    /// <summary>Told by SkinManager when the skin changes.</summary>
    public interface ISkin
    {
        void OnSkinChanged(EmSkin skin);
    }

    /// <summary>Opens what a search result or the search box asks for.</summary>
    public interface IExecute
    {
        void OpenSearch(string keyword);

        void OpenWeb(string url);

        void OpenFile(string path);

        void OpenDirectory(string path);
    }

    /// <summary>A task that MultiTaskMng runs on the thread pool.</summary>
    public interface IMTask
    {
        MTaskState State { get; set; }

        void Run();
    }
}
