using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// A character's entry in the store. The first UnlockedCharactersCounter characters of
    /// CharactersDictionary.Characters are owned; a locked one is bought with diamonds before it is
    /// selected.
    /// </summary>
    public class StoreCharacter : MonoBehaviour
    {
        public GameObject CharacterModel;
        public int Price;

        /// <summary>
        /// Short of the price, only the diamonds flicker and the selection stays.
        /// </summary>
        public void Select()
        {
            if (GameManager.Instance.CharactersDictionary.Characters.IndexOf(CharacterModel) >= GameDataManager.Instance.UnlockedCharactersCounter)
            {
                if (ScoreManager.Instance.TotalDiamonds < Price)
                {
                    ScoreManager.Instance.FlickerDiamonds();
                    return;
                }
                ScoreManager.Instance.RemoveDiamonds(Price, true);
                GameDataManager.Instance.UnlockedCharactersCounter++;
                SignalProvider.OnCharacterUnLocked.Dispatch();
            }
            GameManager.Instance.SetCharacter(CharacterModel.name);
        }
    }
}
