/*
 * Platform contract that shares an image byte array and checks the permissions needed for sharing.
 */
namespace CalraNex
{
    public interface IShare
    {
        void Share(byte[] imagem);

        void VerificaPermissoes();

    }
}
