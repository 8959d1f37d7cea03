/*
 * Pairs a MoveToTab event that carries an NVHTab with a method for invoking it.
 */
using System;

namespace NoiseVibrationHarshness.Gui;

public interface IMoveToTabNotifier
{
    event Action<NVHTab> MoveToTab;

    void InvokeMoveToTabEvent(NVHTab tab);
}
