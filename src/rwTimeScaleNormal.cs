/// <summary>
/// BeginRule only runs the base behavior, and EndRule does nothing.
/// </summary>
public class rwTimeScaleNormal : rwRuleTemplate<rwGameTime, rwGameTime>
{
    public override void BeginRule()
    {
        base.BeginRule();
    }

    public override void EndRule()
    {
    }
}
