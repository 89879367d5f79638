using System;

namespace PixelStarships
{
    /// <summary>
    /// A command the server sends a battle to run.
    /// </summary>
    [Serializable]
    public class PSCommand : PSObject
    {
    }
}
