/*
 * Owns the single world game mode. Initialize creates the mode, publishes it through
 * GameMode.GetCurrentMode and returns the stage manager's running task. Update forwards frame time
 * while a mode exists, and Destroy tears it down.
 */
using UnityEngine;
using Knight.Core;
using Knight.Framework;
using Game.Core;
using Game;
using System.Threading.Tasks;

namespace Game
{
public class World : TSingleton<World> 
{
	private GameMode_World mGameMode = null;

	private World()
	{
	}

	public Task Initialize()
	{
        mGameMode = new GameMode_World();
        // Any code that looks up the current mode through this delegate receives this instance.
        Game.Core.GameMode.GetCurrentMode = () =>
        {
            return mGameMode;
        };

        GameStageManager.Instance.InitGame();
        GameStageManager.Instance.StageIntialize();
        return GameStageManager.Instance.StageRunning();
    }

	public void Destroy()
	{
		if ( mGameMode != null )
		{
			mGameMode.Destroy ();
		}

		// Cleared after destruction so later Update calls do nothing.
		mGameMode = null;
	}

	public GameMode_World GameMode
	{
		get{ return mGameMode; }
    }

	public void Update(float fDeltaTime)
	{
        if (mGameMode != null)
		{
			mGameMode.Update(fDeltaTime);
		}
	}
}
}
