/*
 * Declares a singleton popup manager with no members of its own.
 */
#region using
using UnityEngine;
#endregion using

namespace FenbeNia
{
    public class PopupManager : PrinoToSingletonNewGameObject<PopupManager>
    {
    }
}
