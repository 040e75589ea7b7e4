/*
 * Holds fixed user-facing error and message strings as compile-time constants. Error_1 to Error_4
 * report failure to initialize the analysis instance, failure to open its project, an unsupported
 * structure type, and an unexpected initialization error.
 */
namespace DynamoSimulation.RSA
{
    internal static class Resources
    {
        public const string Error_1 = "The RSA could not be initialized. \n Please verify that RSA is installed and is running.";
        public const string Error_2 = "The RSA project couldn't be opened properly. \n Please verify that RSA is installed and is running.";
        public const string Error_3 = "This version support only 3D structures \n Please ensure that the RSA structure type is a shell, a frame 3D or a building project.";
        public const string Error_4 = "Hummm ... unexpected error during initialization";
        public const string Error_5 = " ";
        public const string Error_6 = " ";
        public const string Message_1 = "";
        public const string Message_2 = "";
    }
}
