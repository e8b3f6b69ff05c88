using Microsoft.JSInterop;

namespace Ixletor.App;

public static class DragAndDropHelper
    {
        // Only if both sides are of same type, drop is allowed.
        [JSInvokable("CanDrop")]
        public static Task<bool> CanDrop(string key, string allowed)
        {
            // A drop is allowed only when the key's two-character prefix equals the allowed
            // prefix, ignoring case.
            return Task.FromResult(string.Equals(allowed, KeyHelper.GetPrefix(key), StringComparison.OrdinalIgnoreCase));
        }
}
