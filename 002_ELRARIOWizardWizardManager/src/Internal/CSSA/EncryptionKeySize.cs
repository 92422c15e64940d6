/*
 * Lists the selectable encryption key sizes, with each member's value equal to its bit count.
 */
namespace ELRARIO.Wizard.WizardManager.Internal.CSSA
{
    enum EncryptionKeySize
    {
        e128bit = 128,
        e256bit = 256,
        e512bit = 512,
        e1024bit = 1024,
        e2048bit = 2048,
        e4096bit = 4096
    }
}
