using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeVcaPipeline : RuntimeVersatileApplication
    {
        // Name is not unique enough for VCA-Pipeline.
        protected override string GetName()
        {
            // The ID is included so that pipelines with the same name can be told apart, for
            // example "Runtime SolneDor Analytics Pipeline<Cam/42>".
            return "Runtime SolneDor Analytics Pipeline<" + Name + "/" + ID + ">";
        }
    }
}
