namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Light/dark beige fill ladder (see Ticket.html / Card.html): card, then deeper ticket body (1→7),
    /// then ticket header band. <see cref="AxisLightView"/>-derived widgets default to <see cref="Auto"/>.
    /// </summary>
    public enum AxisSurface
    {
        /// <summary>
        /// Auto is zero, so a surface left unset is Auto.
        /// </summary>
        Auto = 0,
        Card,
        Ticket,
        TicketBand,
        Chrome,
        Panel = Card,
        Container = Card,
        OrderTree = Ticket,
        Left = Ticket,
        SubElement = TicketBand,
        Alt = TicketBand,
        Box_Top = TicketBand,
        Orders = Chrome
    }
}
