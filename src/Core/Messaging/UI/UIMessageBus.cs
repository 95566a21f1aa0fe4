using System;

namespace Core.Messaging.UI
{
    /// <summary>
    /// Events raised by the HUD's buttons.
    /// </summary>
    public static class UIMessageBus
    {
        public static event Action DraftButton;

        public static void InvokeDraftButton() => DraftButton?.Invoke();
    }
}
