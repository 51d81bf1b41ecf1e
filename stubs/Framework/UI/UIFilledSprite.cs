// Replacement for the maker's UI toolkit: a sprite drawn partly filled (progress fills).
public class UIFilledSprite : UISprite
{
}
