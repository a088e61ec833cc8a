/*
 * Describes an account statement built from three sections, Balanceanterior, Cargosfacturados and
 * Pagosrealizados. Each section has an Id, a Description, a currency code, an amount and an array
 * of detail rows. The statement also holds four flat balance strings. Every amount appears twice,
 * once as a raw string and once as a formatted string. The section and row types are nested, so
 * outside code names them as BillsModel.Detail and so on.
 */
namespace AlnoTo.Model
{
    public class BillsModel
    {
        public BillsModel()
        {
        }

       

        /// <summary>
        /// Balanceanterior and Cargosfacturados have the same members and both use Detail rows.
        /// </summary>
        public class Balanceanterior
        {
            public string Id { get; set; }
            public string MontoFormatted { get; set; }
            public string Description { get; set; }
            public string CurrencyCode { get; set; }
            public string Monto { get; set; }
            public Detail[] Detail { get; set; }
        }

        public class Cargosfacturados
        {
            public string Id { get; set; }
            public string Description { get; set; }
            public string CurrencyCode { get; set; }
            public string Monto { get; set; }
            public string MontoFormatted { get; set; }
            public Detail[] Detail { get; set; }
        }

        /// <summary>
        /// Row type for the Balanceanterior and Cargosfacturados sections. Credits and Monto are
        /// strings, so totals need parsing before any arithmetic.
        /// </summary>
        public class Detail
        {
            public string Row { get; set; }
            public string StudentId { get; set; }
            public string CatalogName { get; set; }
            public string Credits { get; set; }
            public string Section { get; set; }
            public string Monto { get; set; }
            public string MontoFormatted { get; set; }
            public string Concept { get; set; }
            public string CurrencyCode { get; set; }
            public string TransactionId { get; set; }
        }

        /// <summary>
        /// Pagosrealizados uses Detail1 rows instead of Detail, although the two row types have the
        /// same fields in a different order.
        /// </summary>
        public class Pagosrealizados
        {
            public string Id { get; set; }
            public string Description { get; set; }
            public string CurrencyCode { get; set; }
            public string Monto { get; set; }
            public string MontoFormatted { get; set; }
            public Detail1[] Detail { get; set; }
        }

        public class Detail1
        {
            public string Row { get; set; }
            public string MontoFormatted { get; set; }
            public string StudentId { get; set; }
            public string CatalogName { get; set; }
            public string Credits { get; set; }
            public string Section { get; set; }
            public string Monto { get; set; }
            public string Concept { get; set; }
            public string CurrencyCode { get; set; }
            public string TransactionId { get; set; }
        }

       

        /// <summary>
        /// Section properties stay null until they are assigned, so check a section before reading
        /// its Detail array.
        /// </summary>
        public Balanceanterior BalanceAnterior { get; set; }

        public Cargosfacturados CargosFacturados { get; set; }

        public Pagosrealizados PagosRealizados { get; set; }

        /// <summary>
        /// The current balance and the total to pay are plain strings on the statement itself, each
        /// paired with a formatted copy.
        /// </summary>
        public string BalanceActual { get; set; }
        public string BalanceActualFormatted { get; set; }
        public string TotalPagarFormatted { get; set; }
        public string TotalPagar { get; set; }

    }
}
