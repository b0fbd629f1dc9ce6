/*
 * Empty class in the FingerCode3 namespace; it defines no members.
 */
namespace Misazo.Afis.FingerCode3
{
    class NamespaceDoc
    {
    }
}
