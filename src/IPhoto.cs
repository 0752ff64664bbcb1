/*
 * Platform photo contract: RetornaCaminhoPicker opens a picker, and its result arrives later
 * through the ImageSelected event.
 */
using System;

namespace CalraNex
{
    public interface IPhoto
    {
        event EventHandler<ImageSourceEventArgs> ImageSelected;

        string ShouldTakePicture(string nomeArquivo);

        bool FileExists(string arquivo);

        string RetornaCaminhoArquivos();

        void RetornaCaminhoPicker();
    }
}
