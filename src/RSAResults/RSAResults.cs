using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA.RSAResults
{
    /// <summary>
    /// RSA_ALSALIN Results
    /// </summary>
    class RSAResults
    {
        # region Constructors
        private RSAResults() { }
        # endregion
    }

}
