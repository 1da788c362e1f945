// Stand-in for Daikon Forge's multi-touch end handler (GUI plug-in): the handler of a control's MultiTouchEnd event.
public delegate void MultiTouchEndEventHandler(dfControl control);
