namespace DynamoSimulation.RSA.AnalyticalModel
{
    /// <summary>
    /// RSA label types of the attributes, as RSAAttributesUtils switches on them.
    /// </summary>
    internal enum AttributeTypes
    {
        Support = 0,
        Release = 1,
        NodeCompatibility = 2,
        Section = 3,
        BarRelease = 4,
        BarOffset = 5,
        Cable = 6,
        /// <summary>
        /// Values skip numbers and must match the RSA label types they stand for, so never renumber
        /// these by position.
        /// </summary>
        Material = 8,
        RigidLink = 15,
        Member = 16
    }
}
