/*
 * Extends a copied relationship with a target ID and a partner ID. ToString appends both,
 * zero-padded to five digits, as in "T=00042, P=00007".
 */
namespace CalnoVia.Genealogy;

public sealed class AncestorCouple
    : Relationship
{
    public int TargetId { get; set; }
    public int PartnerId { get; set; }

    public AncestorCouple(Relationship relationship, int targetId, int partnerId)
        : base(relationship)
    {
        this.TargetId = targetId;
        this.PartnerId = partnerId;
    }

    public override string ToString()
    {
        string value = base.ToString();
        return $"{value}, T={this.TargetId:d5}, P={this.PartnerId:d5}";
    }
}
