/*
 * Two data holders: TestModel carries a description, two image URLs, a short name, a count and a
 * list of TestModelTest title-result pairs.
 */
using System.Collections.ObjectModel;

namespace AlnoTo.Model
{
    public class TestModel
    {
      

       public string Description { get; set; }
       
       public string UrlImageEfect { get; set; }

       public string UrlStatic { get; set; }

       public string ShortNameM { get; set; }

       public int Count { get; set; }

       /// <summary>
       /// Null until assigned; Count is set separately and is not tied to this collection's size.
       /// </summary>
       public ObservableCollection<TestModelTest> TestModelData { get; set; }
    }

    public class TestModelTest
    {
        public string TitleField { get; set; }

        public string ResultField { get; set; }

    }
}
