/*
 * Holds the player's saved data as three storage tables owned by the Account singleton: level
 * progress, actor data and a bag of items. Initialize must run before any table field is read,
 * because the fields stay null until then. It registers each table by name, loads them all, then
 * fills in defaults. AddBagItem edits the bag table and saves it on every call.
 */
using Knight.Core;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// 背包物品
    /// </summary>
    public class BagItem
    {
        public int ItemID;
        public int Count;
    }

    public class Bag
    {
        public List<BagItem> Items;
    }

    public class Account : TSingleton<Account>
    {
        public Knight.Framework.TDataStorageTable<GameLevelData> GameLevel;
        public Knight.Framework.TDataStorageTable<ActorData> GameActor;
        public Knight.Framework.TDataStorageTable<Bag> GameBag;

        private Account()
        {
        }

        public void Initialize()
        {
            TSingleton<Knight.Framework.DataStorageManager>.Instance.Initialize();

            GameLevel = new Knight.Framework.TDataStorageTable<GameLevelData>();
            TSingleton<Knight.Framework.DataStorageManager>.Instance.AddTable("GameLevel", GameLevel);

            GameActor = new Knight.Framework.TDataStorageTable<ActorData>();
            TSingleton<Knight.Framework.DataStorageManager>.Instance.AddTable("GameActor", GameActor);

            GameBag = new Knight.Framework.TDataStorageTable<Bag>();
            TSingleton<Knight.Framework.DataStorageManager>.Instance.AddTable("GameBag", GameBag);

            // 开始加载存储
            TSingleton<Knight.Framework.DataStorageManager>.Instance.LoadAll();

            // A stored value of zero counts as unset, so defaults are written and saved only when
            // the loaded value is still zero.
            if (GameLevel.Value.CurStageID == 0)
            {
                GameLevel.Value.CurStageID = 10001;
                GameLevel.Save();
            }

            if (GameActor.Value.ChosenSkinID == 0)
            {
                GameActor.Value.ChosenSkinID = 1101;    // 缺省皮肤设置
                GameActor.Save();
            }
        }

        public void AddBagItem(int nItemID, int nCount)
        {
            if (GameBag.Value.Items == null)
            {
                GameBag.Value.Items = new List<BagItem>();
            }

            // Items merge by ItemID: adding item 5 with count 3 and then with count 2 leaves one
            // entry with Count 5. A negative count lowers Count and never removes the entry.
            var rItem = GameBag.Value.Items.Find(rBagItem => rBagItem.ItemID == nItemID);
            if (rItem == null)
            {
                GameBag.Value.Items.Add(new BagItem() { ItemID = nItemID, Count = nCount });
            }
            else
            {
                rItem.Count += nCount;
            }

            GameBag.Save();
        }
    }
}
