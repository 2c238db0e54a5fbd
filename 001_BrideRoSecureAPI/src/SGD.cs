namespace BrideRo.SecureAPI
{
    /// <summary>
    /// Standard (GM/T 0006) asymmetric algorithm identifiers, as the card reports them.
    /// </summary>
    public class SGD
    {
        public const uint SGD_RSA = 0x00010000;

        public const uint SGD_SM2_1 = 0x00020100;
    }
}
