/// <summary>
/// Skill costs and values that grow linearly with level: level 1 gives the base and each further
/// level adds the ByLv amount. For example, MpBase 10 and MpByLv 2 at level 5 give 10 + 4 × 2 = 18.
/// </summary>
public class SkillMeta
{
        public int MpBase;
        public int MpByLv;
        public float ValBase;
        public float ValByLv;

        public SkillMeta(int mpBase, int mpByLv, float valBase, float valBylv)
        {
                this.MpBase = mpBase;
                this.MpByLv = mpByLv;
                this.ValBase = valBase;
                this.ValByLv = valBylv;
        }


        public int GetMp(int lv)
        {
                return MpBase + (lv - 1) * MpByLv;
        }

        public float GetVal(int lv)
        {
                return ValBase + (lv - 1) * ValByLv;
        }
}
