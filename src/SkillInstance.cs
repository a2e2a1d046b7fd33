/// <summary>
/// One use of a skill, driven by the casting animation: it becomes active when the animation
/// starts, gives its effect at the execute event unless it was cancelled (IsActive set false, as a
/// class change does), and ends with the animation.
/// </summary>
public class SkillInstance
{
    private readonly Skill m_skill;
    private readonly SkillRank m_rank;
    private readonly Character m_user;
    private bool m_executed;

    public SkillInstance(Skill skill, SkillRank rank, Character user)
    {
        m_skill = skill;
        m_rank  = rank;
        m_user  = user;
    }

    public bool IsActive { get; set; }

    public void OnAnimationStart()
    {
        IsActive = true;
    }

    /// <summary>
    /// Gives the rank's power buff to the user, once.
    /// </summary>
    public void OnExecute()
    {
        if (!IsActive || m_executed)
            return;

        m_executed = true;

        if (m_rank.HasBuff)
        {
            var buff = new PowerBuff(m_skill, m_rank.buffDuration);
            buff.AttackPower     = m_rank.attackPower;
            buff.SpellPower      = m_rank.spellPower;
            buff.Armor           = m_rank.armor;
            buff.MagicResistance = m_rank.magicResistance;
            m_user.AddBuff(buff);
        }
    }

    public void OnAnimationEnd()
    {
        IsActive = false;
    }
}
