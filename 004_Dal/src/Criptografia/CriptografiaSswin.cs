using System.Security.Cryptography;
using System.Text;

namespace Brirerex.Util.Criptografia
{
    /// <summary>
    /// Forma gravada da senha: SHA-256 do texto em UTF-8, em hexadecimal maiúsculo
    /// </summary>
    public static class CriptografiaSswin
    {
        /// <summary>
        /// Null is hashed as empty text. The result is always 64 characters: 32 hash bytes, two hex
        /// digits each.
        /// </summary>
        public static string EncriptarSsw(string texto)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty));
                var resultado = new StringBuilder(hash.Length * 2);
                foreach (var b in hash) resultado.Append(b.ToString("X2"));
                return resultado.ToString();
            }
        }
    }
}
