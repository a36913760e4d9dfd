/*
 * Enums that pick level or endless play and track the current game stage.
 */
namespace Game
{
    public enum GameModeState
    {
        Level,
        Endless
    }

    public enum GameStageState
    {
        LoadAssets,
        InitData,
        GamePreparatory,//准备游戏界面
        GameStarting,//游戏界面
        GameWin,//过关
        GameEnd//关卡结束
    }
}
