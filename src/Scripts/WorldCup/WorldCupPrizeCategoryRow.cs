/*
 * Fills one prize row: it sets a caption, tints a separator and shows one inspector-configured
 * slot per reward type present. Configure hides every slot, then looks up each reward's slot by
 * type and fills its label with either an item name plus remote image or a localized "+" amount.
 */
using UnityEngine;

public class WorldCupPrizeCategoryRow : MonoBehaviour
{    
    [System.Serializable]
    public class PrizeType
    {
        public WorldCup.SeasonRewardType RewardType;
        public GameObject Container;
        public UILabel Label;
        public UITexture IconTexture;
        public UIRemoteTexture RemoteTexture;
    }   

    public UILabel Label;    
    public UISprite Separator;
    public UITable RewardsTable;
    public Color[] SeparatorColors;
    
    public PrizeType[] RewardContainers;

    public void Configure(WorldCup.SeasonRewardContainer seasonReward, int colorIndex, string texto)
    {
        Label.text = texto;

        // Separator color
        if (SeparatorColors != null && SeparatorColors.Length > 0)
        {
            // With three colors, index -1 clamps to 0 and index 5 clamps to 2.
            colorIndex = Mathf.Max(0, colorIndex);
            colorIndex = Mathf.Min(colorIndex, SeparatorColors.Length - 1);
            Separator.color = SeparatorColors[colorIndex];
        }

        // We should, for every reward, set the value amount field ,image icon etc.
        for (int i=0; i < RewardContainers.Length; i++)
        {
            // Slots with no matching reward stay hidden. Rewards sharing a type overwrite the same
            // slot.
            RewardContainers[i].Container.SetActive(false);        
        }

        for (int i = 0; i < seasonReward.rewards.Length; i++)
        {
            WorldCup.SeasonReward reward = seasonReward.rewards[i];

            // A reward whose type has no slot is skipped.
            PrizeType rewardType = GetRewardContainerForType(reward.tipo);

            if (rewardType != null)
            {
                rewardType.Container.SetActive(true);
                
                if (reward.tipo == WorldCup.SeasonRewardType.Item)
                {
                    rewardType.Label.text = reward.extra.nombre;
                    rewardType.RemoteTexture.LoadTexture(Config.CDN, reward.imagen);
                }
                else
                {
                    // "N0" groups digits with no decimals, so 12500 shows as "+12,500" in English.
                    rewardType.Label.text = "+" + reward.cantidad.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo(Config.Configuracion.GetIdiomaActual().locale_iso ));
                }
            }
        }
        
        // Flags the table to lay out its slots again after their visibility changed.
        RewardsTable.repositionNow = true;
    }

    
    /// <summary>
    /// Returns the first slot matching the type, or null.
    /// </summary>
    private WorldCupPrizeCategoryRow.PrizeType GetRewardContainerForType(WorldCup.SeasonRewardType type)
    {
        for (int i=0; i < RewardContainers.Length; i++)
        {
            if (RewardContainers[i].RewardType == type)
            {
                return RewardContainers[i];
            }
        }
        
        return null;
    }
}
