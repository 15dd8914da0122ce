namespace Hackwork.GameObjects { 
    /// <summary>
    /// DELEGATE for instructions in the campaing
    /// </summary>
    /// <param name="s"></param>
    /// <param name="p"></param>
    public delegate void InstructionFunction(InstructionStep s, CampaignLogicProvider p);
}
