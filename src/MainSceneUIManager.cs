using UnityEngine.UI;

namespace PixelStarships
{
    public class MainSceneUIManager
    {
        public Text crewPanelText;
        /// <summary>
        /// The crew member whose stats panel is open, or null.
        /// </summary>
        public PSCharacter statsPanelCharacter;

        /// <summary>
        /// Refreshes the resource panels from the player's ship; the crew panel only when asked.
        /// </summary>
        public void UpdateAllResourcePanels(bool includeCrew)
        {
            var ship = SingletonManager<ShipManager>.Instance.TestPlayerShip as PSMainShip;
            if (includeCrew && crewPanelText != null && ship != null)
            {
                crewPanelText.text = ship.PSMainCharacters.Count.ToString();
            }
        }
    }
}
