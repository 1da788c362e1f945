// Stand-in for Daikon Forge's MouseEventHandler (GUI plug-in): the handler of a control's mouse events (Click, MouseDown, ...).
public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
