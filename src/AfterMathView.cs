/// <summary>
/// The "Snacktime!" banner before the aftermath bonus: shown like InfoSlideInView, closing by
/// itself or on a tap.
/// </summary>
public class AfterMathView : InfoSlideInView
{
}
