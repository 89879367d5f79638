using System;

namespace PixelStarships
{
    /// <summary>
    /// A command of an adventure battle.
    /// </summary>
    [Serializable]
    public class PSAdventureCommand : PSCommand
    {
    }
}
