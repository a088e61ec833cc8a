using System.Collections.Generic;

namespace AlnoTo.Model
{
    /// <summary>
    /// Authorization is false whenever the JSON omits it. Correquisitos is null when absent, not an
    /// empty list.
    /// </summary>
    public class WithdrawResponseApi
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the authorization.
        /// </summary>
        /// <value>
        /// The authorization.
        /// </value>
        public bool Authorization { get; set; }

        /// <summary>
        /// Gets or sets the correquisitos.
        /// </summary>
        /// <value>
        /// The correquisitos.
        /// </value>
        public List<CorrequisitosValidate> Correquisitos { get; set; }
    }

    /// <summary>
    /// Each entry pairs one course (Clave, Descripcion) with a second course given by ClaveCO and
    /// DescripcionCO.
    /// </summary>
    public class CorrequisitosValidate
    {
        public string Clave { get; set; }

        public string Descripcion { get; set; }

        public string ClaveCO { get; set; }

        public string DescripcionCO { get; set; }
    }
}
