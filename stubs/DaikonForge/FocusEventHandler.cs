// Stand-in for Daikon Forge's FocusEventHandler (GUI plug-in): the handler of a control's focus events.
public delegate void FocusEventHandler(dfControl control, dfFocusEventArgs args);
