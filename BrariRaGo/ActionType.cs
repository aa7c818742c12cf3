namespace BrariRa.Go
{
    /// <summary>
    /// What a player did; also the packet type sent over the network.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Members are numbered by position, so reordering them renumbers every later packet type.
        /// </summary>
        NoAction,
        CursorMovement,
        StonePlacement,
        Pass,
        ToggleDead,
        NetAcknoledge,
        MenuSelect,
        MenuMoveLeft,
        MenuMoveRight,
        MenuCancel
    }
}
