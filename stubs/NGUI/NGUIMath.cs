// Stand-in for NGUI's math helpers (NGUIMath).
public static class NGUIMath
{
    /// <summary>
    /// Wraps any angle, negative ones too, into 0..359.
    /// </summary>
    public static int WrapAngle360(int angle)
    {
        return (angle % 360 + 360) % 360;
    }
}
