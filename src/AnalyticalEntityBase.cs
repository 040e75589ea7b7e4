/*
 * Declares an empty abstract base class that is hidden from the Dynamo library.
 */
using Autodesk.DesignScript.Runtime;

namespace DynamoSimulation.RSA
{
    [IsVisibleInDynamoLibrary(false)]
    public abstract class AnalyticalEntityBase
    {
    }
}
