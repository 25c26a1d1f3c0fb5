/*
 * Plain data holder for a person's badge, PIS, name, two boolean flags and a list of 16-bit
 * biometric ids, with setters that store values unchecked.
 */
using System;
using System.Collections.Generic;

namespace Brarerix.Comunicador
{
    class Funcionario
    {
        private string pis;
        public string Cracha 
        { 
            get{return cracha;}
            set{cracha=value;}
        }
        private string cracha;
        public string Pis
        {
            get { return pis; }
            set { pis = value; }
        }
        /// <summary>
        /// Created once per instance and exposed without a setter, so callers add or remove ids on
        /// this same list.
        /// </summary>
        private List<UInt16> idsBiometrico= new List<UInt16>();
        public List<UInt16> IdsBiometricos 
        { 
            get{ return idsBiometrico;}
        }
        
        private string nome;
        public string Nome
        {
            get { return nome; }
            set { nome = value; }
        }
        
        private bool utilizaLeitorBio;
        public bool UtilizaLeitorBio
        {
            get { return utilizaLeitorBio; }
            set { utilizaLeitorBio = value; }
        }
        
        private bool isResponsavel;
        public bool IsResposavel
        {
            get { return isResponsavel; }
            set { isResponsavel = value; }
        }        

    }
}
