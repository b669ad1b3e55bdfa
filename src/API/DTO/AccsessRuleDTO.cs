namespace Syberia.Integration.Sigur.API.DTO
{
    public class AccsessRuleDTO : Base.AccsessRuleBaseDTO
    {
        /// <summary>
        /// rule id, operated by Sigur PACS.rule id, operated by Sigur PACS. For vehicles instead of bsge rule ids you must use zero;
        /// </summary>
        public int id { get; set; }
    }
}
