/*
 * Twenty-one colors: seven base hues, then Dark and Light variants in the same hue order, so
 * values run 0–6, 7–13 and 14–20, e.g. DarkRed is Red plus 7.
 */
namespace Helium.App.Classes;

public enum ToolbarButtonColor
{
    Blue,
    
    Green,
    
    Red,
    
    Pink,
    
    Yellow,
    
    Grey,
    
    Aqua,
    
    DarkBlue,
    
    DarkGreen,
    
    DarkRed,
    
    DarkPink,
    
    DarkYellow,
    
    DarkGrey,
    
    DarkAqua,
    
    LightBlue,
    
    LightGreen,
    
    LightRed,
    
    LightPink,
    
    LightYellow,
    
    LightGrey,
    
    LightAqua
}
