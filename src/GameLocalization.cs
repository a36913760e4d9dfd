/*
 * Supplies localized strings by forwarding each multi-language ID to RofManager's lookup.
 */
using Knight.Core;
using Knight.Framework;
// 本地化消息

namespace Game
{
	public class GameLocalization : ILocalization
	{
		public GameLocalization()
		{
		}

        public string GetMultiLanguage(int nMultiLangID)
        {
			return TSingleton<RofManager>.Instance.GetMultiLanguage(nMultiLangID);
        }
	}
}
