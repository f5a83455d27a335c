/*
 * Checks that ExpressionFactory.CreateExpression yields NCalc expressions that handle string
 * concatenation with '+', the CONCAT, INT and if functions, and named parameters. A separate test
 * checks how an NCalc Function node prints itself.
 */
using System;
using DALRETRO.Infrastructure.Expressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using NCalc;
using NCalc.Domain;


namespace DALRETRO.Tests.Expressions
{
    [TestClass]
    public class ExpressionTest
    {
        [TestMethod]
        public void ExpressionConcatenateSimpleTest()
        {
            
            NCalc.Expression expression = ExpressionFactory.CreateExpression("'test'+'test'");
            string res = (string)expression.Evaluate();
            Assert.AreEqual("testtest", res);

        }

        [TestMethod]
        public void Expression_Concat_Test()
        {
          
            NCalc.Expression expression = ExpressionFactory.CreateExpression("CONCAT('test1','test2','test3')");
            Assert.AreEqual("test1test2test3", expression.Evaluate()); 

        }


        [TestMethod]
        public void BuildExpressionStringTest()
        {
            Function func = new Function(new Identifier("СЦЕПИТЬ"), new LogicalExpression[] { new ValueExpression("1"),new ValueExpression("2") });
            // The ValueExpression arguments were built from strings, so they print in single
            // quotes and are joined by a comma and a space.
            Assert.AreEqual("СЦЕПИТЬ('1', '2')", func.ToString());


        }

        [TestMethod]
        public void Expression_Int_FuncTest()
        {

            // INT('0006') gives 6, so its leading zeros are dropped before CONCAT appends '%', ' '
            // and the word.
            NCalc.Expression expression = ExpressionFactory.CreateExpression(string.Format("CONCAT(INT('{0}'),'{1}',' ','{2}')", "0006", "%", "Вискоза"));
            Assert.AreEqual("6% Вискоза", (string)expression.Evaluate());

        }


        [TestMethod]
        public void Expression_If_Test()
        {
            string int_expr = string.Format("CONCAT(INT([intval]),'%')");
            // With intval "0000", INT gives 0, so the condition picks ''. Otherwise the CONCAT
            // branch is used.
            NCalc.Expression expression = ExpressionFactory.CreateExpression(string.Format("if(INT([intval]) = 0,'',{0})", int_expr));
            expression.Parameters.Add("intval", "0000");
            Assert.AreEqual("", (string)expression.Evaluate());
            // The same parsed expression is evaluated again after the parameter is replaced.
            // "0005" goes through INT to 5 and comes out as "5%".
            expression.Parameters["intval"] = "0005";
            Assert.AreEqual("5%", (String)expression.Evaluate());

        }



    }
}
