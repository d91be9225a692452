namespace BattleSystem.Client
{
    // The mount forge queue/building id sent with the forge requests.
    public enum MultNumberCode
    {
        /// <summary>
        /// Sent as-is with forge requests, so changing it changes every request.
        /// </summary>
        DataForge = 33601
    }
}
