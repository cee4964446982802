using UnityEngine;
using UnityEngine.UI;

namespace ColorTwist
{
    /// <summary>
    /// The tutorial panel for the first colour cube and the first power-up cube. Each stays on
    /// until GameDataManager marks it done.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        public Text Title;
        public Text Description;
        public Image Background;

        public bool IsShown { get; set; }

        public bool IsTutorialAvailable(Platform i_Platform)
        {
            return i_Platform != null &&
                   (i_Platform.IsColored && !GameDataManager.Instance.IsColorCubeTutorialActivated ||
                    i_Platform.IsPowerUpCube && !GameDataManager.Instance.IsPowerUpCubeTutorialActivated);
        }

        /// <summary>
        /// While shown, a colour cube that already shows the ball's colour is not twisted again;
        /// the tap only counts towards closing the tutorial.
        /// </summary>
        public bool IsRotationAllowed(Platform i_Platform)
        {
            return !(IsShown && i_Platform.IsColored && i_Platform.CurrentColor == GameManager.Instance.Player.Color);
        }

        /// <summary>
        /// Fills the panel; the first call also opens it.
        /// </summary>
        public void Open(string i_Title, string i_Text, Color i_Color)
        {
            Title.text = i_Title;
            Description.text = i_Text;
            Background.color = i_Color;

            if (!IsShown)
            {
                IsShown = true;
                GameManagerGUI.Instance.OpenTutorial();
            }
        }

        /// <summary>
        /// Marks both tutorials done, so later runs skip them.
        /// </summary>
        public void ClosePermenent()
        {
            GameDataManager.Instance.IsColorCubeTutorialActivated = true;
            GameDataManager.Instance.IsPowerUpCubeTutorialActivated = true;
        }
    }
}
