/*
 * View whose OnClose handler closes it with result 0.
 */
using ElraTro;

public class MasteryChallengeLevelCompletedView : UIView {
    void OnClose(UIEvent e) {
        Close(0);
    }
}
