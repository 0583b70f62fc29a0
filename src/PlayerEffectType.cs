namespace Thor
{
    // Sent as int to PlayEffetRPC, which reads it as BorderController.BorderMode.
    public enum PlayerEffectType
    {
        shaking = 1,
        freezing = 2,
        burning = 3
    }
}
