// Stand-in for AndroidDialogResult (Stan's Assets Android Native): which button closed a native dialog; no dialog closes here, so no value is named.
public enum AndroidDialogResult
{
}
