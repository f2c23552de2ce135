namespace Lornetec.CompareTool.ComparisonDisplay
{
    // this isn't really a toggle state, but follows a similar pattern to the QuickToggle class
    // this class can cycle through different display modes
    public enum ToggleState
    {
        /// <summary>
        /// The values are cycled through in the order written, so reordering them changes the
        /// cycle.
        /// </summary>
        Default,    // default display both sides
        LeftFalse,  // display right side only
        RightFalse, // display left side only
        LeftTrue,   // display both, 100% zoom, left on top
        RightTrue,  // display both, 100% zoom, right on top
        Nothing,    // no request pending
    }
}
