/*
 * Thin pass-through: forwards the demnom update keyed by demipp to UpdateDemoNomDal and returns
 * its result unchanged.
 */
using RMSDal;

namespace RMSBll
{
    public class UpdateDemoNomBll
    {
        private readonly UpdateDemoNomDal dal = new UpdateDemoNomDal();
        public int UpdateDemnomByDemipp(string demipp, string demnom)
        {
            return dal.UpdateDemnomByDemipp(demipp, demnom);
        }

    }



}
