// Stand-in for UniWebViewOrientation (web view plug-in): the screen orientation the insets are asked for; the view never shows here, so no value is named.
public enum UniWebViewOrientation
{
}
