/*
 * Static settable slots sharing one EntityPicker, ReservationScheduler and ReservationEditor
 * across the code.
 */
namespace Restaurant
{
    public static class AppState
    {
        public static EntityPicker WbpRestaurant { get; set; }
        public static ReservationScheduler Reservations { get; set; }
        public static ReservationEditor ReservationsWidget { get; set; }
    }
}
