/*
 * View whose Dismiss handler closes it with result 0.
 */
using UnityEngine;

public class MasteryChallengeEndView : UIView {
    private void Dismiss(UIEvent e) {
        Close(0);
    }
}
