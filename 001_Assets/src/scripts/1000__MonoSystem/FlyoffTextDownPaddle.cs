/// <summary>
/// Paddle text-down flyoff that inherits everything from FlyoffTextDown.
/// </summary>
public class FlyoffTextDownPaddle : FlyoffTextDown
{}
