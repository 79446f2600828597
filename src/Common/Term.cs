/*
 * Pairs a word with a floating-point weight; both are plain settable properties with no checks.
 */
namespace Telerik.Search.Common
{
    public class Term
    {
        private string word;
        private double weight;

        public string Word
        {
            get { return this.word; }
            set { this.word = value; }
        }

        public double Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }
    }
}
