// Stand-in for Daikon Forge's dfDynamicFont (GUI plug-in): a font asset made from a system/TrueType font.
public class dfDynamicFont : dfFontBase
{
}
