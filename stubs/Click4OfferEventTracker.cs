// Stand-in for the offer-tracking service: nothing is sent anywhere, each event is said on the console.
public static class Click4OfferEventTracker
{
    public static void SendEvent(string eventName) => System.Console.WriteLine("[offer tracker] event " + eventName);
}
