// Stand-in for Daikon Forge's multi-touch event handler (GUI plug-in): the handler of a control's MultiTouch event.
public delegate void MultiTouchEventHandler(dfControl control, dfTouchEventArgs touchData);
