/*
 * Applies a patch value through a callback, and logs a warning when the patch equals the current
 * value. The callback still runs with the patch value in that case.
 */
using System;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Infrastructure {

    public static class Patching {
        public static void ApplyPatch<T>(T actualValue, T patchValue, Action<T> action) {
            if((patchValue == null && actualValue == null)
            || (patchValue != null && patchValue.Equals(actualValue))) {
                Log.Warn($"Pacth has no effect: '{actualValue}' -> '{patchValue}'");
            }
            action(patchValue);
        }
    }
}
