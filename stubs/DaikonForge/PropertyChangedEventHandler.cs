// Stand-in for Daikon Forge's PropertyChangedEventHandler<T> (GUI plug-in): the handler of a control's value-changed events (CheckChanged, TextChanged, ...).
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);
