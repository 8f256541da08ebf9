/// <summary>
/// The lights of each bezel stripe.
/// </summary>
[System.Serializable]
public class BezelLightsSchemaDefinition
{
    [System.Serializable]
    public class Stripe
    {
        public int[] lightsID = new int[0];
    }

    public Stripe top = new Stripe();
    public Stripe bottom = new Stripe();
    public Stripe left = new Stripe();
    public Stripe right = new Stripe();
    public Stripe belly = new Stripe();
}
