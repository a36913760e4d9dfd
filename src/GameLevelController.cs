/*
 * Declares an empty singleton controller and a record of the current stage ID.
 */
using Knight.Core;
using Game;
using Game.Core;

namespace Game
{
public class GameLevelController:TSingleton<GameLevelController>
{
}

public class GameLevelData
{
    public int CurStageID;
}
}
