using UnityEngine.UI;

namespace FootballDrama
{
    /// The game's default button (card backgrounds, explain buttons, team badges, tutorial "got it"):
    /// a Button whose listeners the screens add by code and which they turn off through enabled.
    public class UIButtonDefault : Button
    {
    }
}
