using System;

namespace Grappling_Game
{
    /// <summary>
    /// Reports to a UIPopupField that a given value has been selected from the dropdown box.
    /// </summary>
    /// <param name="value">The enum type that has been selected.</param>
    public delegate void OnPopupValueChanged(Enum value);
}
