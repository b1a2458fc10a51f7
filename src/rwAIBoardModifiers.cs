using System.Collections.Generic;

// this class will be used to override certain default values in the AI Vocabulary - most important for RefBot
[System.Serializable]
public class rwAIBoardModifiers
{
    public string modName = string.Empty;
    public string typeString = string.Empty;
    public string valueString = "0";


    public rwAIBoardModifiers(int defaultValue)
    {
        List<string> allVars = rwBlackboard.GetAllVariableNames();
        modName = allVars[0];
        typeString = rwBlackboard.GetAllTypeOfVariabe(modName);
        valueString = string.Format("{0}", defaultValue);
    }
}
