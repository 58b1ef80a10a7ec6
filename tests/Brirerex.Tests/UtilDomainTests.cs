/*
 * Checks the pure domain helpers: how systems are split into families, the messages Guard throws,
 * and conversions between legacy boolean encodings and bool. Nothing here touches the database.
 */
using System.Linq;
using Brirerex.Util.Domain;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using Brirerex.Util.Domain.Services;
using Brirerex.Util.Domain.Validations;
using Xunit;

namespace Brirerex.Tests
{
    public class UtilDomainTests
    {
        [Fact]
        public void FamiliasSeparamSistemasEEscondemOsNaoListados()
        {
            Assert.Contains(Sistema.Compras, ObterFamiliasSistemasService.Administrativos());
            Assert.DoesNotContain(Sistema.AgenciaStm, ObterFamiliasSistemasService.Tributario());
            // Passing true includes systems that are otherwise hidden, such as AgenciaStm.
            Assert.Contains(Sistema.AgenciaStm, ObterFamiliasSistemasService.Tributario(true));

            // Geral excludes the listed systems while still including Integrador.
            var geral = ObterFamiliasSistemasService.Geral().ToList();
            Assert.Contains(Sistema.Integrador, geral);
            Assert.DoesNotContain(Sistema.Contabilidade, geral);
            Assert.DoesNotContain(Sistema.BalcaoSsb, geral);
            Assert.DoesNotContain(Sistema.ESocial, geral);
        }

        [Fact]
        public void GuardLancaBrirerexExceptionComSuasMensagens()
        {
            // Without a parameter name the default message is used. With a name, the message is
            // formatted with it. A third argument replaces the message entirely.
            Assert.Equal(Guard.NullOrEmptyDefaultErrorMessage, Assert.Throws<BrirerexException>(() => Guard.ForNullOrEmpty("")).Message);
            Assert.Equal("O valor do parâmetro nome não pode ser nulo ou vazio.", Assert.Throws<BrirerexException>(() => Guard.ForNullOrEmpty(null, "nome")).Message);
            Assert.Equal("própria", Assert.Throws<BrirerexException>(() => Guard.ForNullOrEmpty(null, "nome", "própria")).Message);
            Assert.Equal("O comprimento do parâmetro nome é menor do que 3 caracteres.", Assert.Throws<BrirerexException>(() => Guard.ForMinStringLength("ab", 3, "nome")).Message);
            Assert.Equal(Guard.MaxStringLengthDefaultErrorMessage, Assert.Throws<BrirerexException>(() => Guard.ForMaxStringLength("abcd", 3)).Message);
            // Bounds are checked for int and decimal alike, and each side has its own message.
            Assert.Equal("O valor informado precisa ser maior ou igual a 1", Assert.Throws<BrirerexException>(() => Guard.ForRange(0, 1, 5)).Message);
            Assert.Equal("O valor informado precisa ser menor ou igual a 5", Assert.Throws<BrirerexException>(() => Guard.ForRange(5.5m, 1m, 5m)).Message);
            Assert.Equal("nulo", Assert.Throws<BrirerexException>(() => Guard.ForNull(null, "nulo")).Message);

            // Edge values pass: a length equal to the limit and a value equal to the upper bound,
            // so the limits are inclusive.
            Guard.ForMinStringLength("abc", 3);
            Guard.ForMaxStringLength("abc", 3);
            Guard.ForRange(5, 1, 5);
            Guard.ForNull(new object(), "nulo");
        }

        [Fact]
        public void ValoresLegadosConvertemDeEParaBooleano()
        {
            // IntBool converts implicitly from bool, from a nullable int and from an int.
            IntBool verdadeiro = true, nulo = (int?)null, um = 1;
            Assert.Equal(IntBool.True, (int)verdadeiro);
            Assert.True(verdadeiro);
            Assert.False(nulo);
            // Null is stored as 0 and reads as false.
            Assert.Equal(0, (int)nulo);
            // 1 is expected to read as false, so true is encoded as IntBool.True rather than 1.
            Assert.False(um.ToBoolean());

            // StringBool encodes true as "S", and "N" reads as false.
            StringBool sim = true, nao = "N";
            Assert.Equal("S", (string)sim);
            Assert.True(sim.ToBoolean());
            Assert.False(nao);
        }
    }
}
