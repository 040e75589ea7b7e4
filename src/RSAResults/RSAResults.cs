/*
 * Declares an empty class; its private constructor blocks creating instances from outside.
 */
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA.RSAResults
{
    /// <summary>
    /// RSA Results
    /// </summary>
    class RSAResults
    {
        # region Constructors
        private RSAResults() { }
        # endregion
    }

}
