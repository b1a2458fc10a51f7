/*
 * An end-of-match award: a title and a line describing what earned it.
 */
[System.Serializable]
public class rwAccolade
{
    public string accoladeName;
    public string accoladeDesc;

    public rwAccolade(string name, string desc)
    {
        accoladeName = name;
        accoladeDesc = desc;
    }
}
