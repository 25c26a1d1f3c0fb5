using System.Drawing;

namespace UCBioBSP.Cama
{
    /// <summary>
    /// Uma posição do buffer de digitais da CamaBio: o template de 498 bytes, a imagem capturada, o dedo
    /// (0 a 9, -1 sem dedo) e, na primeira posição de uma pessoa, os ids dos templates de cada dedo.
    /// </summary>
    public struct Templates
    {
        public byte[] Template;
        public Bitmap Imagem;
        public int numDedo;
        public uint[] idsPessoa;
    }
}
